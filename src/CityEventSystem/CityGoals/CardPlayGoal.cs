/*
 * Counts every card played, of any kind, while active. Activate registers with HandManager and
 * Disable undoes it. Each play raises the shared counter and triggers a goal check.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class CardPlayGoal : CounterGoal, ICardPlayEvent
    {
        public CardPlayGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }

        public void OnCardPlay(Card card)
        {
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
