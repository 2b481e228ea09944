/*
 * Serializable save record of the hand and its add and discard queues as CardData lists. Each list
 * starts empty.
 */
using System.Collections.Generic;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class HandData : SaveData
    {
        public List<CardData> hand = new List<CardData>();
        public List<CardData> addQueue = new List<CardData>();
        public List<CardData> discardQueue = new List<CardData>();
    }
}
