/*
 * On start, raises the cost of one random card in hand by 1.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Classes;
using ScriptableObjects.CityEvents;
using UI;

namespace CityEventSystem.BadConditions.Troubles
{
	public class MarkedUp : Trouble
	{
		public MarkedUp(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			// An empty hand has no card to mark up.
			if (HandManager.Instance.CardCount < 1)
				return;
			Card card = HandManager.Instance.Hand.PickRandom();
			
			card.ChangeCostBy(1, 0, CardColor.Blue);
		}
	}
}
