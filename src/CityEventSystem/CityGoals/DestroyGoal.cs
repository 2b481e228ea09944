/*
 * Counts cards destroyed while active, listening to HandManager's destroy events between Activate
 * and Disable. Each destruction, whatever the card, raises the counter and triggers a goal check.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class DestroyGoal : CounterGoal, ICardDestroyEvent
    {
        public DestroyGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }
        
        public void OnCardDestroy(Card card)
        {
            IncreaseCounter();
        }
        
        public override void Activate()
        {
            HandManager.Instance.AddCardDestroyListener(this);
        }

        public override void Disable()
        {
            HandManager.Instance.DeleteCardDestroyListener(this);
        }
    }
}
