/*
 * Declares OnEndGameCardPlayed, a parameterless callback raised after an end-game card is played.
 */
namespace Interfaces
{
    public interface IEndGameCardPlayedEvent
    {
        public void OnEndGameCardPlayed();
    }
}
