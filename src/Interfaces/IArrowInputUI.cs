/*
 * Declares OnArrowKey, whose flag tells the down arrow from the up arrow.
 */
namespace Interfaces
{
    public interface IArrowInputUI
    {
        public void OnArrowKey(bool down);
    }
}
