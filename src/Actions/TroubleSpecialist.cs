/*
 * Reacts to trouble meter events. When a non-gain event leaves the meter at exactly zero, adds one
 * resource from CityResources.RandomOne and notifies.
 */
using CardSystem;
using CityEventSystem;
using CityEventSystem.BadConditions;
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class TroubleSpecialist : CityUpgrade, ITroubleMeterEvent
    {
        public TroubleSpecialist(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityEventsManager.Instance.AddTroubleMeterListener(this);
        }

        public void OnTroubleMeterEvent(bool gain)
        {
            // A gain event or any nonzero meter value returns early, so a drop from 1 to 0 pays,
            // but a drop from 2 to 1 does not.
            if (CityEventsManager.Instance.TroubleMeter != 0 || gain) return;
            ResourceManager.Instance.AddResource(CityResources.RandomOne());
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
