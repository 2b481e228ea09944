using CardSystem;
using CityEventSystem;
using Enums;
using Interfaces;
using Managers;
using ScriptableObjects;
using UnityEngine.Events;

namespace Actions
{
    /// <summary>
    /// Blocks one bad condition, then removes itself at the first block.
    /// </summary>
    public class Prepared : CityUpgrade, ITroubleBlockEvent
    {
        public Prepared(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityEventsManager.Instance.AddBadConditionBlocker();
            CityEventsManager.Instance.AddBlockEventListener(this);
        }

        public void OnTroubleBlock()
        {
            // Removing both the upgrade and the listener makes the effect fire only once.
            UpgradeManager.Instance.RemoveUpgrade(this);
            CityEventsManager.Instance.RemoveBlockEventListener(this);
        }
    }
}
