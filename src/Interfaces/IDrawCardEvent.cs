/*
 * Declares OnDrawCard, which is handed the Card and an additional-draw flag.
 */
using CardSystem.Cards;

namespace Interfaces
{
    public interface IDrawCardEvent
    {
        public void OnDrawCard(Card card, bool additional);
    }
}
