/*
 * Counts overbuild events reported by MapManager while active. Each one raises the counter and
 * triggers a goal check, with registration added in Activate and removed in Disable.
 */
using GridSystem;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class OverbuildGoal : CounterGoal, IOverBuildEvent
    {
        public OverbuildGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }

        public void OnOverBuild()
        {
            IncreaseCounter();
        }

        public override void Activate()
        {
            MapManager.Instance.AddOverBuildListener(this);
        }

        public override void Disable()
        {
            MapManager.Instance.RemoveOverBuildListener(this);
        }
    }
}
