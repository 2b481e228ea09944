/*
 * Parameterless callback for listeners of an upgrade event.
 */
namespace Interfaces
{
    public interface IUpgradeEvent
    {
        public void OnUpgrade();
    }
}
