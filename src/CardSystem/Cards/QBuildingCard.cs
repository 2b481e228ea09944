/*
 * A building card that also carries quest scores. The scores are read from its info, added to the
 * total when played, and shown with the resource line in the description.
 */
using Classes;
using Managers;
using ScriptableObjects.CardInfos;

namespace CardSystem.Cards
{
    public class QBuildingCard : BuildingCard
    {
        private QBuildingCardInfo _qBuildingCardInfo;

        private QuestScores _scores;

        public override void InitializeCard(CardInfo cInfo)
        {
            // The scores are stored before the base setup, so they are already set if that setup
            // draws the card.
            _qBuildingCardInfo = (QBuildingCardInfo) cInfo;
            _scores = _qBuildingCardInfo.scores;
            base.InitializeCard(cInfo);
        }

        public QuestScores GetQuestScore()
        {
            return _scores;
        }


        public override void OnPlay()
        {
            // The scores are added before the base play logic runs.
            ResourceManager.Instance.AddScore(_scores);
            base.OnPlay();
        }

        public override void UpdateCardUI()
        {
            base.UpdateCardUI();

            descriptionText.text =
                StringMethods.SetSizeToText(
                        StringMethods.HandleIcons(
                            StringMethods.GetResourceAndScoreTextOfCard(this)),
                    resourceFontSize) +
                "\n" +
                StringMethods.HandleNames(cardInfo.description.ToString(), cardInfoColor);
        }
    }
}
