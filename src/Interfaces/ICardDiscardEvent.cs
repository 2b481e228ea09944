/*
 * Declares OnCardDiscard, a callback that is handed the affected Card.
 */
using CardSystem.Cards;

namespace Interfaces
{
    public interface ICardDiscardEvent
    {
        public void OnCardDiscard(Card card);
    }
}
