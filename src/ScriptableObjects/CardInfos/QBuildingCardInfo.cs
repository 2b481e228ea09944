/*
 * Building card asset reporting QBuilding and adding quest scores that default to Zero. The
 * end-game building and quest card assets derive from it.
 */
using Classes;
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "QBuildingCardInfo", menuName = "ScriptableObjects/CardInfo/QBuildingCardInfo",
        order = 2)]
    public class QBuildingCardInfo : BuildingCardInfo
    {
        public QuestScores scores = QuestScores.Zero;
        public override CardType CardType() => Enums.CardType.QBuilding;
    }
}
