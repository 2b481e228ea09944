/*
 * Counts quest cards played while active. It hears every card play through HandManager, but only
 * QuestCard instances raise the counter and trigger a goal check.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class ObjectiveGoal : CounterGoal, ICardPlayEvent
    {
        public ObjectiveGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }
        
        public void OnCardPlay(Card card)
        {
            if (card is QuestCard)
                IncreaseCounter();
        }

        public override void Activate()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public override void Disable()
        {
            HandManager.Instance.DeleteCardPlayListener(this);
        }
    }
}
