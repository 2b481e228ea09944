/*
 * A quest building card whose setup also keeps its info as an EndGameBuildingCardInfo, which
 * throws for any other info type, and then redraws the card.
 */
using CityEventSystem;
using Managers;
using ScriptableObjects.CardInfos;

namespace CardSystem.Cards
{
    public class EndGameBuildingCard : QBuildingCard
    {
        private EndGameBuildingCardInfo _endGameBuildingCardInfo;
    
        public override void InitializeCard(CardInfo cInfo)
        {
            base.InitializeCard(cInfo);
            _endGameBuildingCardInfo = (EndGameBuildingCardInfo) cInfo;
            UpdateCardUI();
        }
    }
}
