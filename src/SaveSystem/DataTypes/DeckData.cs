/*
 * Serializable save record of deck state: deck, pile and quest card lists of CardData plus three
 * integers. Every list starts empty, so a new record never holds a null list.
 */
using System.Collections.Generic;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class DeckData : SaveData
    {
        public List<CardData> deck = new List<CardData>();
        public List<CardData> pile = new List<CardData>();
        public List<CardData> questCards = new List<CardData>();
        public List<CardData> questCardsPool = new List<CardData>();
        public int questCardDrawDay;
        public int questCardDrawController;
        public int nextCrisisCardPopTarget;
    }
}
