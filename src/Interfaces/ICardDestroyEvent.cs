/*
 * Declares OnCardDestroy, a callback that is handed the affected Card.
 */
using CardSystem.Cards;

namespace Interfaces
{
    public interface ICardDestroyEvent
    {
        public void OnCardDestroy(Card card);
    }
}
