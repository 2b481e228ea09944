/*
 * Counts discarded cards while active. Activate and Disable add and remove the HandManager discard
 * listener. Every discard, whatever the card, raises the counter and triggers a goal check.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class DiscardGoal : CounterGoal, ICardDiscardEvent
    {
        public DiscardGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }

        public override void Activate()
        {
            HandManager.Instance.AddCardDiscardListener(this);
        }

        public override void Disable()
        {
            HandManager.Instance.DeleteCardDiscardListener(this);
        }
        
        public void OnCardDiscard(Card card)
        {
            IncreaseCounter();
        }
    }
}
