/*
 * While active, every building card in hand or gained that has a negative water value gets two
 * more water removed. Restoring gives the two back.
 */
using CardSystem.Cards;
using Classes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
	public class Draught : CardEffectDisaster
	{
		private readonly CityResources _resources;
		public Draught(DisasterInfo titleAndText) : base(titleAndText)
		{
			_resources = CityResources.Water * -2;
		}

		protected override bool UpdateCard(Card card)
		{
			if (card is not BuildingCard buildingCard)
				return false;

			// Cards with zero or positive water are left alone, so only cards that already take
			// water are affected.
			if (buildingCard.GetResource().water >= 0)
				return false;
			buildingCard.ChangeResourceBy(_resources);
			return true;
		}

		protected override void RestoreCard(Card card)
		{
			((BuildingCard) card).ChangeResourceBy(_resources * -1);
		}
	}
}
