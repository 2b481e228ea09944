/*
 * Picking state that, for each confirmed pick, resets the picked slot's look and adds a new card,
 * created from the same card id, to the hand. The picked card itself is not removed here.
 */
using CardSystem.Cards;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace CardSystem.HandStates
{
    public class DuplicateState : CardPickState
    {
        public DuplicateState([NotNull] HandManager handManager, [NotNull] Button button) : base(handManager, button)
        {
        }

        protected override void SelectedCardOnButtonEvent(CardSlot cardSlot)
        {
            handManager.SetDefault(cardSlot);
            var spawnedCard = DeckManager.Instance.CreateCard(cardSlot.card.GetId());
            handManager.AddCard(spawnedCard, true);
        }
    }
}
