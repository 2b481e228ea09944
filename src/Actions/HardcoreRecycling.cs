/*
 * City upgrade that flips a coin each time a card is destroyed, and heads draws one extra card.
 * Listeners are notified on every destroy, whatever the result of the flip.
 */
using CardSystem;
using Interfaces;
using Managers;
using ScriptableObjects;
using UnityEngine.Events;
using UI;

namespace Actions
{
    public class HardcoreRecycling : CityUpgrade, ICardDestroyEvent
    {
        public HardcoreRecycling(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardDestroyListener(this);
        }

        public void OnCardDestroy(CardSystem.Cards.Card card)
        {
            var onHeads = new UnityEvent();
            onHeads.AddListener(DrawCard);
            // Tails is given an empty event, so it has no effect.
            CoinFlipPanel.Instance.SpinCoin(onHeads, new UnityEvent());
            Notify();
        }

        private static void DrawCard()
        {
            DeckManager.Instance.DrawCard(true, true);
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
