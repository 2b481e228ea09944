/*
 * Asset pairing a card type with a CityResources value, used as a card action parameter; it can be
 * created from the Assets menu.
 */
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardActionParameters
{
    [CreateAssetMenu(fileName = "CardTypeAndResource", menuName = "ScriptableObjects/Action Parameters/CardTypeAndResource", order = 1)]
    public class CardTypeAndResource : ScriptableObject
    {
        public CardType type;
        public Classes.CityResources Resources;
    }
}
