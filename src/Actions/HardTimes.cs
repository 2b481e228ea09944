/*
 * City upgrade that fires on the first red alert gained: it gets a random upgrade, adds
 * CityResources.One, unsubscribes itself and notifies listeners. The subscription is made on gain
 * and again on load.
 */
using Interfaces;
using Managers;
using ScriptableObjects;
using Classes;

namespace Actions
{
    public class HardTimes : CityUpgrade, IRedAlertEvent
    {
        public override void OnGainUpgrade()
        {
            AlertManager.Instance.AddRedAlertListener(this);
        }

        public void OnRedAlert(bool gained)
        {
            // A red alert being lost does nothing.
            if (!gained) return;
            UpgradeManager.Instance.GetRandomUpgrade();
            ResourceManager.Instance.AddResource(CityResources.One);
            // Removing the listener here makes each subscription fire only once.
            AlertManager.Instance.RemoveRedAlertListener(this);
            Notify();
        }

        public HardTimes(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
