/*
 * City upgrade that grants one money and notifies listeners whenever the trouble meter event fires
 * while the meter reads exactly 5. It registers with the city events manager on gain and on load.
 */
using CardSystem;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class EmergencyKit : CityUpgrade, ITroubleMeterEvent
    {
        public EmergencyKit(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityEventsManager.Instance.AddTroubleMeterListener(this);
        }

        public void OnTroubleMeterEvent(bool gain)
        {
            // The gain flag is not used, so only the current meter value is checked, whichever way
            // it moved.
            if(CityEventsManager.Instance.TroubleMeter != 5) return;
            ResourceManager.Instance.AddMoney(1);
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
