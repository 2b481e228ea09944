/*
 * Parameterless volume-changed callback that passes no volume value to listeners.
 */
namespace Interfaces
{
    public interface IVolumeChangedEvent
    {
        public void OnVolumeChanged();
    }
}
