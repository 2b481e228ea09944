/*
 * Callback that tells listeners whether gamepad mode is active after an input change.
 */
namespace Interfaces
{
    public interface IInputModuleChanged
    {
        public void OnInputModuleChanged(bool gamepadModeActive);
    }
}
