/*
 * Parameterless callback for listeners of an Xp-gain event.
 */
namespace Interfaces
{
    public interface IXpGainEvent
    {
        public void OnXpGain();
    }
}
