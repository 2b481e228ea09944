/*
 * Counts cards played; the counter resets at each turn start, so it only counts plays within one
 * turn. Activate adds both the card play listener and the turn start reset, and Disable removes
 * both.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
	public class SingleDayCardPlayGoal : CounterGoal, ICardPlayEvent
	{
		public SingleDayCardPlayGoal(GoalInfo goalInfo) : base(goalInfo)
		{ }

		/// <summary>
		/// Every played card adds one, whatever the card.
		/// </summary>
		public void OnCardPlay(Card card)
		{
			IncreaseCounter();
		}

		public override void Activate()
		{
			HandManager.Instance.AddCardPlayListener(this);
			Managers.RunManager.OnTurnStartPermanentEvents.AddListener(ResetCounter);
		}

		public override void Disable()
		{
			HandManager.Instance.DeleteCardPlayListener(this);
			Managers.RunManager.OnTurnStartPermanentEvents.RemoveListener(ResetCounter);
		}
	}
}
