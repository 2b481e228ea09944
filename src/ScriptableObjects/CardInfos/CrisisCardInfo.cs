/*
 * Action card asset that reports its type as Crisis and keeps every ActionCardInfo field.
 */
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "CrisisCardInfo", menuName = "ScriptableObjects/CardInfo/CrisisCardInfo", order = 15)]
    public class CrisisCardInfo : ActionCardInfo
    {
        public override CardType CardType() => Enums.CardType.Crisis;
    }
}
