/*
 * Declares GetCountdown, which returns an integer countdown value.
 */
namespace Interfaces
{
    public interface ICountdownInfo
    {
        public int GetCountdown();
    }
}
