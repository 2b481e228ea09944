/*
 * Parameterless callback for listeners of a level-up event.
 */
namespace Interfaces
{
    public interface ILevelUpEvent
    {
        public void OnLevelUp();
    }
}
