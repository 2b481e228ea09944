/*
 * Declares OnCityEventAction, a callback that is handed a CityEvent.
 */
using CityEventSystem;

namespace Interfaces
{
    public interface ICityEventHandler
    {
        public void OnCityEventAction(CityEvent cityEvent);
    }
}
