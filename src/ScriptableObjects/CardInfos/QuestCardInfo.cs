/*
 * QBuilding card asset that reports its type as Quest and adds a countdown integer.
 */
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "QuestCardInfo", menuName = "ScriptableObjects/CardInfo/QuestCardInfo", order = 3)]
    public class QuestCardInfo : QBuildingCardInfo
    {
        public int countdown;
        public override CardType CardType() => Enums.CardType.Quest;
    }
}
