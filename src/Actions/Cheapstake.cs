/*
 * City upgrade that checks money at every turn end and grants one random city resource when the
 * amount is 5 or more. The check is hooked on gain and hooked again on load.
 */
using Classes;
using Interfaces;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class Cheapstake : CityUpgrade
    {
        public Cheapstake(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        private void Control()
        {
            // Money of 4 or less gives no reward.
            if (ResourceManager.Instance.Money < 5) return;
            ResourceManager.Instance.AddResource(CityResources.RandomOne());
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
