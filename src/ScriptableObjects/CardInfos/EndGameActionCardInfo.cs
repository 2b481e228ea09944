/*
 * Action card asset reporting EndGameAction. It adds resources and quest scores, both defaulting
 * to Zero.
 */
using Classes;
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "EndGameActionCardInfo", menuName = "ScriptableObjects/CardInfo/EndGameActionCardInfo",
        order = 10)]
    public class EndGameActionCardInfo : ActionCardInfo
    {
        public override CardType CardType() => Enums.CardType.EndGameAction;

        public CityResources resources = CityResources.Zero;
        public QuestScores scores = QuestScores.Zero;
    }
}
