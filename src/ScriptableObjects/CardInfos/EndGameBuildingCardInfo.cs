/*
 * Building card asset reporting EndGameBuilding. It inherits quest scores and all building fields
 * from QBuildingCardInfo.
 */
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "EndGameBuildingCardInfo",
        menuName = "ScriptableObjects/CardInfo/EndGameBuildingCardInfo", order = 9)]
    public class EndGameBuildingCardInfo : QBuildingCardInfo
    {
        public override CardType CardType() => Enums.CardType.EndGameBuilding;
    }
}
