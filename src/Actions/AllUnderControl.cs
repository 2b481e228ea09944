/*
 * A city upgrade that, once gained, asks the alert manager for its red alert limit and then sets
 * two random disasters through the city events manager.
 */
using CityEventSystem;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class AllUnderControl : CityUpgrade
    {
        public override void OnGainUpgrade()
        {
            AlertManager.Instance.GetRedAlertLimit();
            CityEventsManager.Instance.SetRandomDisaster();
            CityEventsManager.Instance.SetRandomDisaster();
        }

        public AllUnderControl(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }
    }
}
