/*
 * Parameterless callback for listeners of an over-build event.
 */
namespace Interfaces
{
    public interface IOverBuildEvent
    {
        public void OnOverBuild();
    }
}
