/*
 * Picking state whose confirmed picks are discarded through the hand manager, with false as the
 * second argument. Unlike the base rule, a sticky card can be picked when it is also discardable
 * sticky.
 */
using CardSystem.Cards;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace CardSystem.HandStates
{
    public class DiscardState : CardPickState
    {
        public DiscardState([NotNull] HandManager handManager, [NotNull] Button button) : base(handManager, button)
        {
        }

        protected override void SelectedCardOnButtonEvent(CardSlot cardSlot)
        {
            handManager.DiscardCard(cardSlot.card, false);
        }

        protected override bool AdditionalStickyCondition(Card card)
        {
            return card.DiscardableSticky;
        }
    }
}
