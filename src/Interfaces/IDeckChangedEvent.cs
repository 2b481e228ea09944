/*
 * Declares OnDeckChanged, a parameterless callback raised when the deck changes.
 */
namespace Interfaces
{
    public interface IDeckChangedEvent
    {
        public void OnDeckChanged();
    }
}
