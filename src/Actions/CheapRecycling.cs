/*
 * City upgrade that gives a 40% chance of one money on every card discard and notifies listeners
 * when it pays. The discard listener is registered on gain and again on load.
 */
using CardSystem;
using Interfaces;
using ScriptableObjects;
using Random = UnityEngine.Random;

namespace Actions
{
    public class CheapRecycling : CityUpgrade, ICardDiscardEvent
    {
        public CheapRecycling(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardDiscardListener(this);
        }

        public void OnCardDiscard(CardSystem.Cards.Card card)
        {
            // The roll returns 0 to 9, and only 0 through 3 continue, which is 4 in 10.
            if (Random.Range(0, 10) >= 4) return;
            Managers.ResourceManager.Instance.AddMoney(1);
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
