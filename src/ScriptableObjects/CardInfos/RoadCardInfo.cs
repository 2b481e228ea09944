/*
 * Card asset that reports its type as Road and carries a Vector2Int size.
 */
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "RoadCardInfo", menuName = "ScriptableObjects/CardInfo/RoadCardInfo", order = 2)]
    public class RoadCardInfo : CardInfo
    {
        public Vector2Int size;
        public override CardType CardType() => Enums.CardType.Road;
    }
}
