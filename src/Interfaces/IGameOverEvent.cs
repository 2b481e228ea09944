/*
 * Declares OnGameOver, a parameterless callback raised when the game ends.
 */
namespace Interfaces
{
    public interface IGameOverEvent
    {
        public void OnGameOver();
    }
}
