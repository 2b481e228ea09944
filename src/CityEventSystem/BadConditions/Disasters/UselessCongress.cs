/*
 * While active, raises the cost of quest cards by two, and restoring lowers it by two again, with
 * 0 and 15 passed as bounds. Other cards are reported unchanged.
 */
using Enums;
using ScriptableObjects.CardInfos;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class UselessCongress : CardEffectDisaster
    {
        public UselessCongress(DisasterInfo disasterInfo) : base (disasterInfo) { }

        protected override bool UpdateCard(CardSystem.Cards.Card card)
        {
            if (card is not CardSystem.Cards.QuestCard) return false;
            
            card.ChangeCostBy(2, 0, 15);
            return true;
        }

        protected override void RestoreCard(CardSystem.Cards.Card card)
        {
            card.ChangeCostBy(-2, 0, 15);
        }
    }
}
