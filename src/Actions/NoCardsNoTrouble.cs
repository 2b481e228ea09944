/*
 * Lowers the trouble meter by one step and notifies whenever a hand change leaves no cards in
 * hand. It registers for hand changes on gain and again after load.
 */
using CardSystem;
using CityEventSystem;
using Interfaces;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class NoCardsNoTrouble : CityUpgrade, IHandChangedEvent
    {
        public NoCardsNoTrouble(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddHandChangedListener(this);
        }

        public void OnHandChanged()
        {
            if (HandManager.Instance.CardCount != 0) return;
            CityEventsManager.Instance.DecreaseTroubleMeter();
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
