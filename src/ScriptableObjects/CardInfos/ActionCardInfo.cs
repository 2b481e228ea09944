/*
 * Card asset for action cards. It adds a custom cost and an optional coin flip whose head and tail
 * events appear in the inspector only while isCoinFlip is set.
 */
using Classes;
using Enums;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

namespace ScriptableObjects.CardInfos
{
    [CreateAssetMenu(fileName = "ActionCardInfo", menuName = "ScriptableObjects/CardInfo/ActionCardInfo", order = 3)]
    public class ActionCardInfo : CardInfo
    {
        public CustomCost customCost;
        public bool isCoinFlip;
        [ShowIf("isCoinFlip")] public UnityEvent head;
        [ShowIf("isCoinFlip")] public UnityEvent tail;
        public override CardType CardType() => Enums.CardType.Action;
    }
}
