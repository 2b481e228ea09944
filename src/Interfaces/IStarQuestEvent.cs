/*
 * Parameterless callback for listeners of a star-quest goal event.
 */
namespace Interfaces
{
    public interface IStarQuestEvent
    {
        public void OnGoalDone();
    }
}
