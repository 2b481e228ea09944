/*
 * Declares OnCardPlay, a callback that is handed the played Card.
 */
using CardSystem.Cards;

namespace Interfaces
{
    public interface ICardPlayEvent
    {
        public void OnCardPlay(Card card);
    }
}
