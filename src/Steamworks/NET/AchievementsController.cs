/*
 * Listens to several game managers and turns their events into Steam achievement unlocks through
 * SteamAchievementManager. Start registers this object once with seven managers. Each callback
 * then reads current state from the manager singletons rather than from its arguments and checks
 * fixed thresholds. Nothing here records an earlier unlock, so a condition that is already met
 * triggers the unlock call again on every later matching event.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using Classes;
using GridSystem;
using GridSystem.TileBonuses;
using Interfaces;
using Managers;
using PerkSystem;
using UnityEngine;

namespace Steamworks.NET
{
    public class AchievementsController : MonoBehaviour,
        IPopulationChangedEvent, IMayorButtonEvent, ICardPlayEvent, IXpGainEvent, IUpgradeEvent,
        ICityEventHandler, IResourcesChangedEvent
    {
        /// <summary>
        /// Runs in Start, after every Awake in the scene, so the manager singletons already exist.
        /// Only the mayor button listener is ever removed by this class.
        /// </summary>
        private void Start()
        {
            ResourceManager.Instance.AddPopulationChangedListener(this);
            ResourceManager.Instance.AddResourceChangedListener(this);
            MayorPerkManager.Instance.AddMayorButtonEvent(this);
            HandManager.Instance.AddCardPlayListener(this);
            ProgressionManager.Instance.AddXpGainEvent(this);
            UpgradeManager.Instance.AddUpgradeEventListener(this);
            CityEventsManager.Instance.AddCityEventListener(this);
        }

        /// <summary>
        /// Ignores pop and reads Population from ResourceManager instead. The checks are
        /// independent, so one call can trigger several unlocks: at a population of 600, both the
        /// 200 and the 500 unlocks fire.
        /// </summary>
        public void OnPopulationChanged(int pop)
        {
            var resourceManager = ResourceManager.Instance;
            if (resourceManager.Population >= 200)
            {
                SteamAchievementManager.Instance.Reach200Pop();
            }

            if (resourceManager.Population >= 500)
            {
                SteamAchievementManager.Instance.Reach500Pop();
            }

            if (resourceManager.Population >= 1000)
            {
                SteamAchievementManager.Instance.Reach1000Pop();
            }

            if(resourceManager.Population >= 2500)
            {
                SteamAchievementManager.Instance.Reach2500Pop();
            }

            if(resourceManager.Population >= 250 && RunManager.gameMode.id == 5) // id 5 is expanding district
            {
                SteamAchievementManager.Instance.Reach250PopInExpanding();
            }

            if (resourceManager.Population >= 300 && RunManager.gameMode.id == 6) // id 6 is towntanic
            {
                SteamAchievementManager.Instance.Reach300PopInTowntanic();
            }
        }

        /// <summary>
        /// Unregisters itself after the first press, so later presses no longer reach this handler.
        /// </summary>
        public void OnMayorButton()
        {
            SteamAchievementManager.Instance.PressButtonAchievement();
            MayorPerkManager.Instance.RemoveMayorButtonEvent(this);
        }

        /// <summary>
        /// Only building and road cards count. Board fill is found by counting filled tiles over
        /// the whole grid on every play. The bonus check needs at least four positive environment
        /// bonuses from the last build, because it tests for more than three.
        /// </summary>
        public void OnCardPlay(Card card)
        {
            if (card is not BuildingCard and not RoadCard)
            {
                return;
            }

            if (MapManager.Instance.GridMap.GetAllTiles().Count(t => t.Filled) >= 500)
            {
                SteamAchievementManager.Instance.FillBoard();
            }

            if (MapManager.Instance.BuildState.LastBuildBonuses.Where(b => b is PositiveEnvironmentBonus).ToList()
                    .Count > 3)
            {
                SteamAchievementManager.Instance.FullBonus();
            }

        }

        /// <summary>
        /// The level is derived from total Xp. At level 60 both checks pass, so both unlock calls
        /// run.
        /// </summary>
        public void OnXpGain()
        {
            var progression = ProgressionManager.Instance;
            var level = progression.GetLevel(progression.Xp);
            if (level >= 15)
            {
                 SteamAchievementManager.Instance.Reach15Level();
            }

            if (level >= 60)
            {
                SteamAchievementManager.Instance.Reach60Level();
            }
        }

        /// <summary>
        /// Re-counts the active upgrades after each upgrade; ten or more triggers the unlock.
        /// </summary>
        public void OnUpgrade()
        {
            if (UpgradeManager.Instance.ActiveUpgrades.Count >= 10)
            {
                SteamAchievementManager.Instance.Upgrade10();
            }
        }

        /// <summary>
        /// Matches the event's runtime type; any other event type falls through with no effect.
        /// </summary>
        public void OnCityEventAction(CityEvent cityEvent)
        {
            switch (cityEvent)
            {
                case CityEventSystem.Festivals.April23:
                    SteamAchievementManager.Instance.April23();
                    return;
                case CityEventSystem.Festivals.KPopFest:
                    SteamAchievementManager.Instance.KPop();
                    break;
            }
        }

        /// <summary>
        /// Ignores its argument and compares the manager's current resources with ten times
        /// CityResources.One, using that type's own comparison.
        /// </summary>
        public void OnResourcesChanged(CityResources resources)
        {
            if (ResourceManager.Instance.Resources >= CityResources.One * 10)
            {
                SteamAchievementManager.Instance.Reources10();
            }
        }
    }
}
