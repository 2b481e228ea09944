/*
 * Configures a cost paid before a card is played: an action type, plus a count and an optional
 * required card type that are used only for discard, destroy and duplicate actions.
 */
using System;
using Classes;
using Enums;
using NaughtyAttributes;

namespace Classes
{
    [Serializable]
    public class CustomCost
    {
        public BeforePlayAction type;
        private bool ShowIf => type is BeforePlayAction.DiscardCard or BeforePlayAction.DestroyCard or BeforePlayAction.DuplicateCard;
        [ShowIf("ShowIf"), AllowNesting] public bool specifiedCard;
        [ShowIf("specifiedCard"), AllowNesting] public CardType specifiedType;
        [ShowIf("ShowIf"), AllowNesting] public int count;
    }
}
