/*
 * Turns officer losses into money. When the resource manager reports a negative officer change,
 * the same amount is paid as money, so a change of -2 adds 2 money.
 */
using CardSystem;
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class PaidWorkers : CityUpgrade, IOfficerChangedEvent
    {
        public PaidWorkers(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            ResourceManager.Instance.AddOfficerChangedListener(this);
        }

        public void OnOfficerChanged(int value)
        {
            // Zero changes and officer gains are ignored.
            if (value >= 0) return;
            ResourceManager.Instance.AddMoney(-value);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
