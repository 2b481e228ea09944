/*
 * Trouble-meter callback that passes listeners a single bool named gain.
 */
namespace Interfaces
{
    public interface ITroubleMeterEvent
    {
        public void OnTroubleMeterEvent(bool gain);
    }
}
