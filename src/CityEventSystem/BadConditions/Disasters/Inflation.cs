/*
 * While active, raises the cost of building cards by one, and restoring lowers it by one again.
 * The values 0 and 15 are passed along as bounds.
 */
using Enums;
using ScriptableObjects.CardInfos;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class Inflation : CardEffectDisaster
    {
        public Inflation(DisasterInfo disasterInfo) : base(disasterInfo) { }

        protected override bool UpdateCard(CardSystem.Cards.Card card)
        {
            // Any card that is not a building is left untouched and reported unchanged with false.
            if (card is not CardSystem.Cards.BuildingCard) return false;
            
            card.ChangeCostBy(1, 0, 15);
            return true;
        }

        protected override void RestoreCard(CardSystem.Cards.Card card)
        {
            card.ChangeCostBy(-1, 0, 15);
        }
    }
}
