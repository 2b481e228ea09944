/*
 * Declares OnGainCard, a callback that is handed the gained Card.
 */
using CardSystem.Cards;

namespace Interfaces
{
    public interface IGainCardEvent
    {
        public void OnGainCard(Card card);
    }
}
