/*
 * Serializable card group entry that holds an int array of cards and a count the inspector shows
 * only while random is set.
 */
using NaughtyAttributes;
using System;

namespace ScriptableObjects
{
    [Serializable]
    public struct CardGroupPart
    {
        public bool random;
        /// <summary>
        /// AllowNesting lets ShowIf take effect on a field inside a serialized struct.
        /// </summary>
        [ShowIf("random")]
        [AllowNesting]
        public int cardCount;
        public int[] cards;
    }
}
