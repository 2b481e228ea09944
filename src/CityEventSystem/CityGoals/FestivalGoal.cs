/*
 * Counts festival events reported through CityEventsManager while active, each one raising the
 * counter and triggering a goal check.
 */
using CityEventSystem.Festivals;
using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class FestivalGoal : CounterGoal, ICityEventHandler
    {
        public FestivalGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }
        
        public void OnCityEventAction(CityEvent cityEvent)
        {
            // Only Festival instances still listed in ActiveEvents at callback time count. Other
            // city events, and festivals that are no longer active, are ignored.
            if (cityEvent is Festival && CityEventsManager.Instance.ActiveEvents.Contains(cityEvent))
                IncreaseCounter();
        }
        
        public override void Activate()
        {
            CityEventsManager.Instance.AddCityEventListener(this);
        }

        public override void Disable()
        {
            CityEventsManager.Instance.RemoveCityEventListener(this);
        }
    }
}
