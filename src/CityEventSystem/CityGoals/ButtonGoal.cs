/*
 * Counts presses of the mayor button, registering with MayorPerkManager on Activate and removing
 * itself on Disable. Each press goes through IncreaseCounter, so completion is checked again at
 * once.
 */
using Interfaces;
using Managers;
using PerkSystem;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class ButtonGoal : CounterGoal, IMayorButtonEvent
    {
        public ButtonGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }

        public void OnMayorButton()
        {
            IncreaseCounter();
        }

        public override void Activate()
        {
            MayorPerkManager.Instance.AddMayorButtonEvent(this);
        }

        public override void Disable()
        {
            MayorPerkManager.Instance.RemoveMayorButtonEvent(this);
        }
    }
}
