/*
 * Serializable record gathering a run's saved state. It holds the mode id, day and card draw
 * counts, nested records for the map, resources, alerts, level, deck, hand, city events, upgrades,
 * mayor perk, disaster handling and goal, and the unlocked card sets and end-game fields.
 */
using System.Collections.Generic;
using Enums;

namespace SaveSystem.DataTypes
{

    [System.Serializable]
    public class RunData : SaveData
    {
        public int modeId;

        public MapData mapData;

        public ResourceData resourceData;
        public AlertsData alertData;
        public LevelData levelData;

        public int day;

        public int cardDrawCount;
        public int additionalCardDrawCount;

        public DeckData deckData;
        public HandData handData;

        public CityEventsData cityEventsData;
        public UpgradesData upgradesData;

        public MayorPerkData mayorPerkData;
        public List<CardSet> unlockedSets;
        public DisasterHandleData disasterHandleData;
        public GoalData goalData;

        public int vote;

        public CardSet endGameSet;
        public int playedEndGameCard;
    }
}
