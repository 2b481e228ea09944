/*
 * Picking state whose confirmed picks are destroyed through the hand manager. Cards flagged as
 * discardable sticky cannot be picked, and plain sticky cards stay blocked by the base rule.
 */
using CardSystem.Cards;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace CardSystem.HandStates
{
    public class DestroyState : CardPickState
    {
        public DestroyState([NotNull] HandManager handManager, [NotNull] Button button) : base(handManager, button)
        {
        }

        protected override bool AdditionalSelectCondition(Card card)
        {
            return !card.DiscardableSticky;
        }

        protected override void SelectedCardOnButtonEvent(CardSlot cardSlot)
        {
            handManager.DestroyCard(cardSlot.card);
        }
    }
}
