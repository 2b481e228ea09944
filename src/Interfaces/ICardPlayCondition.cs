/*
 * Declares Playable, which answers for a Card and may raise a notice.
 */
using CardSystem.Cards;

namespace Interfaces
{
    public interface ICardPlayCondition
    {
        public bool Playable(Card card, bool notifyEnable);
    }
}
