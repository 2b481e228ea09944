/*
 * Adds one bad-condition blocker to the events manager and listens for block events. When a
 * trouble block is reported, the upgrade removes itself from the upgrade manager and stops
 * listening.
 */
using CardSystem;
using CityEventSystem;
using Enums;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine.Events;

namespace Actions
{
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

        public override void Load(EventData data)
        {
            base.Load(data);
            // The blocker unit itself is saved and restored by CityEventsManager.
            CityEventsManager.Instance.AddBlockEventListener(this);
        }

        public void OnTroubleBlock()
        {
            UpgradeManager.Instance.RemoveUpgrade(this);
            // Dropping the listener keeps this handler from running again on later blocks after
            // the upgrade is gone.
            CityEventsManager.Instance.RemoveBlockEventListener(this);
        }
    }
}
