/*
 * Asset holding an array of card group parts, created from the Deck section of the asset menu.
 */
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "HandStartRules", menuName = "ScriptableObjects/Deck/HandStartRule", order = 1)]
    public class HandStartRule : ScriptableObject
    {
        public CardGroupPart[] cardGroupParts;
    }
}
