/*
 * On start, finds the most expensive card in hand and discards it.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public class RuinedPlans : Trouble
	{
		public RuinedPlans(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			HandManager handManager = HandManager.Instance;
			Card mostExpensiveCard = handManager.FindMostExpensiveCard(true);
			handManager.DiscardCard(mostExpensiveCard, false);
		}
	}
}
