/*
 * Declares OnPileChanged, a parameterless callback raised when the discard pile changes.
 */
namespace Interfaces
{
    public interface IDiscardPileChangedEvent
    {
        public void OnPileChanged();
    }
}
