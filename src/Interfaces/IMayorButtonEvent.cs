/*
 * Parameterless callback for listeners of a mayor button event.
 */
namespace Interfaces
{
    public interface IMayorButtonEvent
    {
        public void OnMayorButton();
    }
}
