/*
 * Declares OnHandChanged, a parameterless callback raised when the hand changes.
 */
namespace Interfaces
{
    public interface IHandChangedEvent
    {
        public void OnHandChanged();
    }
}
