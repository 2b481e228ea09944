/*
 * Parameterless money-changed callback that passes no amount to the listener.
 */
namespace Interfaces
{
    public interface IMoneyChangedEvent
    {
        public void OnMoneyChanged();
    }
}
