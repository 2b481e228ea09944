/*
 * Population-changed callback that passes the population as a single integer.
 */
namespace Interfaces
{
    public interface IPopulationChangedEvent
    {
        public void OnPopulationChanged(int pop);
    }
}
