/*
 * Base for goals that are met once Counter reaches value1 from GoalInfo. Subclasses hook an event
 * in Activate and call IncreaseCounter from it.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public abstract class CounterGoal : CityGoal
    {
        private readonly int _goal;

        protected CounterGoal(GoalInfo goalInfo) : base(goalInfo)
        {
            _goal = goalInfo.value1;
        }

        public override bool Control()
        {
            return Counter >= _goal;
        }

        /// <summary>
        /// GoalManager is asked to re-check right after each increment, so a goal completes on the
        /// very event that reaches the target.
        /// </summary>
        protected void IncreaseCounter()
        {
            Counter++;
            GoalManager.Instance.Control();
        }

        protected void ResetCounter()
        {
            Counter = 0;
        }

        public override string GetProgress()
        {
            return Counter + "/" + _goal;
        }
    }
}
