/*
 * City upgrade that grants two money and notifies listeners each time a red alert is gained;
 * losing an alert gives nothing. It subscribes to the alert manager on gain and on load.
 */
using Interfaces;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class LandOfOpportunity : CityUpgrade, IRedAlertEvent
    {
        public LandOfOpportunity(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            AlertManager.Instance.AddRedAlertListener(this);
        }

        public void OnRedAlert(bool gained)
        {
            if (!gained) return;
            ResourceManager.Instance.AddMoney(2);
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
