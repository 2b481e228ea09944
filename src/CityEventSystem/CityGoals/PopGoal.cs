/*
 * Tracks a population target straight from ResourceManager rather than from Counter. Progress
 * shows current population against value1, and Control asks whether that population is held.
 */
using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class PopGoal : CityGoal, IPopulationChangedEvent
    {
        private readonly int _goalPop;

        public PopGoal(GoalInfo goalInfo) : base(goalInfo)
        {
            _goalPop = goalInfo.value1;
        }

        public override string GetProgress()
        {
            return ResourceManager.Instance.Population + "/" + _goalPop;
        }

        public override bool Control()
        {
            return ResourceManager.Instance.HavePopulation(_goalPop);
        }

        public override void Activate()
        {
            ResourceManager.Instance.AddPopulationChangedListener(this);
            // Checks immediately, so a target already reached at activation counts without waiting
            // for a population change.
            GoalManager.Instance.Control();
        }

        public override void Disable()
        {
            ResourceManager.Instance.RemovePopulationChangedListener(this);
        }

        /// <summary>
        /// The passed value is not used, because Control reads population itself.
        /// </summary>
        public void OnPopulationChanged(int pop)
        {
            GoalManager.Instance.Control();
        }
    }
}
