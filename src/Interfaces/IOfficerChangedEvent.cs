/*
 * Officer-changed callback that passes a single integer value to listeners.
 */
namespace Interfaces
{
    public interface IOfficerChangedEvent
    {
        public void OnOfficerChanged(int value);
    }
}
