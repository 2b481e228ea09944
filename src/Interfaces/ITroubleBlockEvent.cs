/*
 * Parameterless callback for listeners of a trouble-block event.
 */
namespace Interfaces
{
    public interface ITroubleBlockEvent
    {
        public void OnTroubleBlock();
    }
}
