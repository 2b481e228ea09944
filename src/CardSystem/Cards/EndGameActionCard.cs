/*
 * An action card that, when played, adds the resources and quest scores from its card info. It
 * then fires MapManager's end-game card events.
 */
using Classes;
using CityEventSystem;
using GridSystem;
using Managers;
using ScriptableObjects.CardInfos;
using UnityEngine;

namespace CardSystem.Cards
{
    public class EndGameActionCard : ActionCard
    {
        private EndGameActionCardInfo _endGameActionCardInfo;
        private CityResources _resources = CityResources.Zero;
        private QuestScores _scores = QuestScores.Zero;

        public override void InitializeCard(CardInfo cInfo)
        {
            base.InitializeCard(cInfo);
            // The info must be an EndGameActionCardInfo; any other type throws on this cast.
            _endGameActionCardInfo = (EndGameActionCardInfo)cInfo;

            _resources = _endGameActionCardInfo.resources;

            _scores = _endGameActionCardInfo.scores;

            UpdateCardUI();
        }

        public override void OnPlay()
        {
            base.OnPlay();
            ResourceManager.Instance.AddResource(_resources);
            ResourceManager.Instance.AddScore(_scores);
            MapManager.Instance.EndGameCardEvents();
        }

        public override void UpdateCardUI()
        {
            base.UpdateCardUI();

            // The description shows the resource and score line with icons at size 40, then the
            // card text with names coloured.
            descriptionText.text =
                StringMethods.SetSizeToText(
                        StringMethods.HandleIcons(
                            StringMethods.GetResourceAndScoreTextOfCard(_resources, _scores)), 40) +
                "\n" +
                StringMethods.HandleNames(cardInfo.description.ToString(), cardInfoColor);
        }
    }
}
