/*
 * Declares three callbacks, for a click and for the start and end of an inspection of a CardSlot.
 */
using CardSystem;

namespace Interfaces
{
    public interface ICardSlotManager
    {
        public void OnCardClicked(CardSlot slot);
        public void OnCardInspect(CardSlot slot);
        public void OnCardInspectEnd(CardSlot slot);
    }
}
