/*
 * One play condition whose type decides which extra fields the inspector shows: cardType for
 * TypeCardsInDiscardPile, and resource for CountOfResourceOwned.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Classes
{
    [System.Serializable]
    public class PlayRequirements
    {
        public Enums.PlayRequirementsType type;
        [ShowIf("type", Enums.PlayRequirementsType.TypeCardsInDiscardPile), AllowNesting] public Enums.CardType cardType;
        [ShowIf("type", Enums.PlayRequirementsType.CountOfResourceOwned), AllowNesting] public CityResources resource;
        /// <summary>
        /// Hidden only for CountOfResourceOwned, so every other type shows count.
        /// </summary>
        [HideIf("type", Enums.PlayRequirementsType.CountOfResourceOwned), AllowNesting] public int count;
    }
}
