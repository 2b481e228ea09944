/*
 * While active, raises the cost of every road card in hand or gained by 2, and lowers it by 2
 * again when restored.
 */
using CardSystem.Cards;
using ScriptableObjects.CityEvents;
using UI;

namespace CityEventSystem.BadConditions.Disasters
{
	public class CostlyMaintenance : CardEffectDisaster
	{
		public CostlyMaintenance(DisasterInfo disasterInfo) : base(disasterInfo)
		{
		}

		protected override bool UpdateCard(Card card)
		{
			if (card is not RoadCard)
				return false;
			
			card.ChangeCostBy(2, 0, CardColor.Blue);
			return true;
		}

		protected override void RestoreCard(Card card)
		{
			card.ChangeCostBy(-2, 0, CardColor.Blue);
		}
	}
}
