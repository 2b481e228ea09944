/*
 * Asset listing the starting deck as integer pairs. As the editor note states, x is a card id and
 * y is the number of copies of that card.
 */
using NaughtyAttributes;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "StartingDeck", menuName = "ScriptableObjects/Deck/StartingDeck", order = 2)]
    public class StartingDeck : ScriptableObject
    {
        [InfoBox("   X: CARD ID \n   Y: COUNT", EInfoBoxType.Warning)]
        public Vector2Int[] cardInfo;
    }
}
