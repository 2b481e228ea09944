/*
 * Defines a game mode as a ScriptableObject asset holding display data, scoring and day settings,
 * and one serializable rule object per game system. Managers that implement IHaveRules get the
 * matching rule through SetRule: AlertManager takes AlertRules and CityLevelManager takes
 * LevelRules. The rule classes share the empty ModeRule base and carry only default values.
 */
using System.Collections.Generic;
using Classes;
using ModeSystem.Rules;
using UnityEngine;


namespace ModeSystem
{
    [CreateAssetMenu(fileName = "GameMode", menuName = "ScriptableObjects/GameMode", order = -1)]
    public class GameMode : ScriptableObject
    {
        /// <summary>
        /// Shows game mode in mode selection screen or not.
        /// </summary>
        public bool customizable;

        public Sprite image;
        public new LocalizedTitle title = new("");
        public LocalizedText description = new("");

        public float voteMultiplier = 1f;
        /// <summary>
        /// A multiplier of zero or below turns the leaderboard off, while the default of 1 keeps it
        /// on.
        /// </summary>
        public bool leaderboardActive => voteMultiplier > 0;

        public bool daysActive = true;
        public bool maxDayActive;
        
        public int maxDay = 100;

        public int id;

        //Rules

        public DeckRules deckRules;
        public ResourceRules resourceRules;
        public AlertRules alertRules;
        public CityEventsRule cityEventsRule;
        public MapRule mapRule;
        public UpgradeRules upgradeRules;
        public LevelRules levelRules;
        public StarQuestRules starQuestRules;
        public PerkRule perkRule;





    }
}



namespace ModeSystem.Rules
{
    /// <summary>
    /// Empty base that groups the rule types and carries no data of its own.
    /// </summary>
    public abstract class ModeRule { }

    [System.Serializable]
    public class DeckRules : ModeRule
    {
        public bool deckActive = true;

        public bool customReqsActive = true;

        public bool cardEventsActive = true;

        public int cardDrawCount = 1;
    }

    [System.Serializable]
    public class ResourceRules : ModeRule
    {
        public bool resourceActive = true;
        public CityResources startingResources = CityResources.One * 3;
        public int startingOfficer;
        public bool moneyActive = true;
        public int startingMaxMoney = 2;
        public bool populationActive = true;
    }
    
    [System.Serializable]
    public class AlertRules : ModeRule
    {
        /// <summary>
        /// When false, AlertManager ignores every alert call and every listener registration.
        /// </summary>
        public bool redAlertsActive = true;
        /// <summary>
        /// AlertManager.OnDataNull creates this many empty alert slots for a new game.
        /// </summary>
        public int redAlertLimit = 3;
    }

    [System.Serializable]
    public class CityEventsRule : ModeRule
    {
        public bool troubleMeterActive = true;
        public bool rewardsActive = true;
        public int meterLenght = 7;

        public bool troublesActive = true;
        public int troubleDay = 3;
        
        public List<Data.EventRule> startingFestivals = new();
        public List<Data.EventRule> startingDisasters = new();

    }

    [System.Serializable]
    public class MapRule : ModeRule
    {
        public ScriptableObjects.GeneratingRules generatingRule;
        public Vector2Int startingSize = Vector2Int.one * 20;


        public bool mapEnlargeActive = true;
        public Enums.ModeSystem.MapEnlargeType enlargeType = Enums.ModeSystem.MapEnlargeType.EmptyTile;
        public int enlargeValue = 100;
        public Vector2Int enlargeSize = Vector2Int.one;
    }

    [System.Serializable]
    public class UpgradeRules : ModeRule
    {
        public List<int> startingUpgrades;
    }

    [System.Serializable]
    public class LevelRules : ModeRule
    {
        /// <summary>
        /// When false, CityLevelManager skips level updates, level-up handling and listener
        /// changes.
        /// </summary>
        public bool levelsActive = true;
        /// <summary>
        /// CityLevelManager counts the leading thresholds met, so these must ascend; the leading 0
        /// puts any city at level 1, and 150 people reach level 5.
        /// </summary>
        public List<int> levels = new(){0, 20, 40, 80, 150, 225, 300, 400, 500, 750};
    }

    [System.Serializable]
    public class StarQuestRules : ModeRule
    {
        public bool goalsActive = true;
        public int goalStartDay = 10;
    }

    [System.Serializable]
    public class PerkRule : ModeRule
    {
        public bool SandboxPerk;
    }
}

namespace ModeSystem.Data
{
    [System.Serializable]
    public class EventRule
    {
        public int id;
        public int countdown;
        public bool customCountdown;
        public bool solvable = true;
    }
}
