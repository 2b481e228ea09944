/*
 * Asset pairing a card category with a CityResources value, used as a card action parameter; it
 * can be created from the Assets menu.
 */
using Classes;
using Enums;
using UnityEngine;

namespace ScriptableObjects.CardActionParameters
{
    [CreateAssetMenu(fileName = "CardCategoryAndResource", menuName = "ScriptableObjects/Action Parameters/CardCategoryAndResource", order = 0)]
    public class CardCategoryAndResource : ScriptableObject
    {
        public CardCategory category;
        public CityResources resources;
    }
}
