/*
 * Action card asset that reports its type as Demolition and adds no fields.
 */
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "DemolitionCard", menuName = "ScriptableObjects/CardInfo/DemolitionCard", order = 0)]
    public class DemolitionCardInfo : ActionCardInfo
    {
        public override CardType CardType() => Enums.CardType.Demolition;
    }
}
