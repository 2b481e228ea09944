/*
 * Keeps a single instance that builds the whole catalogue of city upgrades in Awake, then tracks
 * which upgrades are active and which remain free to be offered. The free pool starts with set B,
 * grows when RunManager reports an unlocked card set, and on a fresh game also grows with upgrades
 * unlocked through progression. Gaining an upgrade moves it from the free pool to the active list,
 * sends back any active upgrade of the same non-standard type, runs the upgrade's own hook and
 * then notifies listeners. Save data carries both lists by upgrade id. SetRule has to run before
 * OnDataNull, which iterates the starting ids it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Actions;
using Classes;
using Interfaces;
using Enums;
using ModeSystem.Rules;
using NaughtyAttributes;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Managers
{
    public class UpgradeManager : MonoBehaviour, IHaveData<UpgradesData>, ISetUnlockEvent, IHaveRules<UpgradeRules>
    {
        /// <summary>
        /// Notified in registration order after every successful GainUpgrade, never after Load or
        /// RemoveUpgrade.
        /// </summary>
        private readonly List<IUpgradeEvent> _upgradeEvents = new List<IUpgradeEvent>();
        /// <summary>
        /// GainUpgrade's Contains check keeps the same upgrade from being added twice on that path;
        /// Load appends without that check.
        /// </summary>
        private readonly List<CityUpgrade> _activeUpgrades = new List<CityUpgrade>();
        /// <summary>
        /// Pool used by the pick screen and by random gains; it stays null until Awake assigns it,
        /// so every method that reads it needs Awake to have run first.
        /// </summary>
        private List<CityUpgrade> _freeUpgrades;
        /// <summary>
        /// Upgrade ids supplied by SetRule and resolved against AllUpgrades in OnDataNull.
        /// </summary>
        private List<int> _startingUpgrades;

        #region Upgrade infos

        /// <summary>
        /// Each info field is handed to exactly one upgrade constructor in Awake, so adding an
        /// upgrade needs both a field here and an entry in the catalogue there.
        /// </summary>
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo allUnderControl;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo financeCenter;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo longWayToGo;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo hardTimes;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo patentThat;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo bigPlans;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo capitalCity;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo nuclearPower;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo landOfProgress;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo hydroPower;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo prepared;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo landOfPeace;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo landOfOpportunity;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo tollRoads;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo boosterPack;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo cleanWater;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo reliefFund;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo buildFrenzy;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo buildPlans;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo buildingIncentive;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo safetyPlans;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo environmentPlans;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo playingItSafe;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo reparations;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo emergencyKit;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo tasersForEverybody;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo goingSlow;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo goingBig;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo busyMayer;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo perkRoad;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo perkResource;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo perkOfficer;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo barefoot;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo cheapRecycling;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo looting;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo iLikeTrees;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo troubleSpecialist;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo peoplesMan;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo cheapStake;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo noCardNoTrouble;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo iCantHoldAllThese;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo makeAList;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo rave;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo dynamite;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo forThePeople;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo sketchyTown;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo extremeCapitalism;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo cleanTown;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo trashBurner;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo effectiveFactories;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo paidWorkers;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo hardcoreRecycling;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo dirtyOil;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo spoilTheRichSoil;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo garbageManagement;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo dirtyTown;
        [SerializeField, BoxGroup("Upgrade Infos")]
        private UpgradeInfo leftHanded;

        #endregion
        
        #region PUBLICS

            /// <summary>
            /// Set by the first instance to run Awake; any later instance destroys its own
            /// GameObject.
            /// </summary>
            public static UpgradeManager Instance { get; private set; }
            public int ActiveUpgradeCount => _activeUpgrades.Count;

            /// <summary>
            /// Returns a new list on every call, so callers cannot add to or remove from the active
            /// list through it, though the upgrade objects themselves are shared.
            /// </summary>
            public List<CityUpgrade> ActiveUpgrades => new List<CityUpgrade>(_activeUpgrades);
            /// <summary>
            /// Holds the one object for each upgrade; ids, sets, the free pool and the active list
            /// all refer to these same instances.
            /// </summary>
            public List<CityUpgrade> AllUpgrades { get; private set; }

            /// <summary>
            /// Adds a listener for upgrade events.
            /// _upgradeEvents are called whenever an upgrade is gained.
            /// </summary>
            /// <param name="upgradeEvent"></param>
            public void AddUpgradeEventListener(IUpgradeEvent upgradeEvent)
            {
                _upgradeEvents.Add(upgradeEvent);
            }

            public void RemoveUpgradeEventListener(IUpgradeEvent upgradeEvent)
            {
                _upgradeEvents.Remove(upgradeEvent);
            }

            /// <summary>
            /// Because the snapshot is iterated, a listener that registers or unregisters during
            /// OnUpgrade only changes who is notified next time.
            /// </summary>
            private void OnUpgradeEvents()
            {
                //Create a copy of the list so that the list isn't modified while iterating over it.
                var updateList = new List<IUpgradeEvent>(_upgradeEvents);
                foreach (var upgradeEvent in updateList)
                {
                    upgradeEvent.OnUpgrade();
                }
            }

            /// <summary>
            /// Activates the pick for upgrades
            /// </summary>
            /// <param name="questReward">Whether the upgrade pick is given as a quest reward.</param>
            public void UpgradePickScreen(bool questReward = false)
            {
                // With an empty pool no pick panel opens at all.
                if(_freeUpgrades.Count < 1)
                    return;
                
                // The pool is shuffled in place, then passed by ref, so CardPickPanel works on
                // this field directly and can replace the list it refers to.
                _freeUpgrades.Shuffle();
                CardPickPanel.Instance.GetPick(ref _freeUpgrades, questReward);
            }

            /// <summary>
            /// Activates a random upgrade.
            /// </summary>
            public void GetRandomUpgrade()
            {
                // Does nothing when the pool is empty, which also keeps Random.Range from being
                // called with an empty range.
                if(_freeUpgrades.Count < 1)
                    return;
                
                //Get a random upgrade from the list
                var upgrade = _freeUpgrades[Random.Range(0, _freeUpgrades.Count)];
                // Random.Range with ints excludes the upper bound, so with 5 free upgrades the
                // index is 0 to 4. GainUpgrade then takes the chosen upgrade out of the pool.
                GainUpgrade(upgrade);
            }

            /// <summary>
            /// Moves an upgrade back into the offerable pool; GainUpgrade uses this to evict
            /// upgrades of the same type.
            /// </summary>
            public void RemoveUpgrade(CityUpgrade upgrade)
            {
                _activeUpgrades.Remove(upgrade);
                _freeUpgrades.Add(upgrade);
            }

            public void GainUpgrade(CityUpgrade upgrade)
            {
                // Re-gaining an already active upgrade changes nothing and notifies no listener.
                if (_activeUpgrades.Contains(upgrade)) return;

                //remove upgrades with the same UpgradeType
                if (upgrade.UpgradeType != UpgradeType.Standard)
                {
                    // Only one upgrade per non-standard type stays active. With X of type T
                    // active, gaining Y of type T returns X to the pool before Y is added. ToList
                    // takes a snapshot first, since RemoveUpgrade changes _activeUpgrades and
                    // enumerating a changing list throws InvalidOperationException.
                    var sameUpgradeList = _activeUpgrades
                        .Where(u => u.UpgradeType == upgrade.UpgradeType)
                        .ToList();
                    
                    foreach (var sameUpgrade in sameUpgradeList)
                    {
                        RemoveUpgrade(sameUpgrade);
                    }
                }
                
                // The upgrade joins the active list and leaves the pool before its own
                // OnGainUpgrade runs, and listeners come last, so they see it in ActiveUpgrades.
                _activeUpgrades.Add(upgrade);
                _freeUpgrades.Remove(upgrade);
                upgrade.OnGainUpgrade();
                OnUpgradeEvents();
            }

            /// <summary>
            /// Called through the RunManager listener registered in Start; every catalogue upgrade
            /// whose Set matches is appended to the pool.
            /// </summary>
            public void OnSetUnlocked(CardSet set)
            {
                var setUpgrades = AllUpgrades.Where(u => u.Set == set);
                foreach(var upgrade in setUpgrades)
                {
                    _freeUpgrades.Add(upgrade);
                }
            }
            
            /// <summary>
            /// Rebuilds the pool from saved ids and appends saved active upgrades with their stored
            /// state. OnGainUpgrade and the listeners are not run on this path. First throws
            /// InvalidOperationException when a saved id has no match in AllUpgrades.
            /// </summary>
            public void Load(UpgradesData data)
            {
                //Recover free upgrades
                _freeUpgrades.Clear();
                foreach (var upgradeData in data.freeUpgrades)
                {
                    _freeUpgrades.Add(AllUpgrades.First(u => u.Id == upgradeData.id));
                }
                
                //Recover active upgrades
                foreach (var upgradeData in data.upgrades)
                {
                    var loadUpgrade = AllUpgrades.First(u => u.Id == upgradeData.id);
                    loadUpgrade.Load(upgradeData);
                    _activeUpgrades.Add(loadUpgrade);
                }
            }

            /// <summary>
            /// Path taken when there is no saved upgrade data, meaning a new run.
            /// </summary>
            public void OnDataNull()
            {
                //unlock regional upgrade cards
                var upgradeUnlocks = ProgressionManager.Instance
                    .GetUnlockedList()
                    .Where(m => m.type == UnlockType.Upgrade)
                    .ToList();

                foreach (var unlock in upgradeUnlocks)
                {
                    _freeUpgrades.Add(AllUpgrades.First(u => u.Id == unlock.value));
                }
                
                //unlock starting upgrades
                foreach(var upgradeId in _startingUpgrades)
                {
                    var upgrade = AllUpgrades.First(u => u.Id == upgradeId);
                    GainUpgrade(upgrade);
                }
            }

            /// <summary>
            /// Each upgrade serialises itself; Load later matches the entries back to catalogue
            /// objects by id.
            /// </summary>
            public UpgradesData GetData()
            {
                var data = new UpgradesData();
                var activeUpgradeData = _activeUpgrades.Select(u => u.GetData()).ToList();
                
                var freeUpgradeData = _freeUpgrades.Select(u => u.GetData()).ToList();
                data.upgrades = activeUpgradeData;
                data.freeUpgrades = freeUpgradeData;
                
                return data;
            }

            /// <summary>
            /// Sets the rules for upgrades.
            /// </summary>
            /// <param name="rule"></param>
            public void SetRule(UpgradeRules rule)
            {
                // Stores the rule's list itself rather than a copy.
                _startingUpgrades = rule.startingUpgrades;
            }
        #endregion
        #region INITIALIZATION

        /// <summary>
        /// Runs before any Start, so Instance and the catalogue exist before other objects start
        /// calling in.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            // The list order sets the search order of every First lookup and the order in which
            // OnSetUnlocked adds upgrades.
            AllUpgrades = new List<CityUpgrade>
            {  
                //ORIGINAL
                new AllUnderControl(allUnderControl),
                new FinanceCenter(financeCenter),
                new LongWayToGo(longWayToGo),
                new HardTimes(hardTimes),
                new PatentThat(patentThat),
                new BigPlans(bigPlans),
                new CapitalCity(capitalCity),
                new NuclearPower(nuclearPower),
                new LandOfProgress(landOfProgress),
                new HydroPower(hydroPower),
                new Prepared(prepared),
                new LandOfPeace(landOfPeace),
                new LandOfOpportunity(landOfOpportunity),
                new TollRoads(tollRoads),
                //EXPANSION1
                new BoosterPack(boosterPack),
                new CleanWater(cleanWater),
                new ReliefFund(reliefFund),
                new BuildFrenzy(buildFrenzy),
                new BuildPlans(buildPlans),
                new BuildingIncentive(buildingIncentive),
                new SafetyPlans(safetyPlans),
                new EnvironmentPlans(environmentPlans),
                new PlayingItSafe(playingItSafe),
                new Reparations(reparations),
                new EmergencyKit(emergencyKit),
                new TasersForEverybody(tasersForEverybody),
                //CURSED
                new GoingSlow(goingSlow),
                new GoingBig(goingBig),
                new BusyMayor(busyMayer),
                new PerkRoads(perkRoad),
                new PerkResources(perkResource),
                new PerkOfficers(perkOfficer),
                new Barefoot(barefoot),
                new CheapRecycling(cheapRecycling),
                new Looting(looting),
                new LikeTrees(iLikeTrees),
                new TroubleSpecialist(troubleSpecialist),
                //COMMON
                new PeoplesMan(peoplesMan),
                new Cheapstake(cheapStake),
                new NoCardsNoTrouble(noCardNoTrouble),
                new Dynamite(dynamite),
                new ForThePeople(forThePeople),
                new SketchyTown(sketchyTown),
                new ExtremeCapitalism(extremeCapitalism),
                new CleanTown(cleanTown),
                new TrashBurner(trashBurner),
                new EffectiveFactories(effectiveFactories),
                new PaidWorkers(paidWorkers),
                new HardcoreRecycling(hardcoreRecycling),
                new DirtyOil(dirtyOil),
                new SpoilTheRichSoil(spoilTheRichSoil),
                new GarbageManagement(garbageManagement),
                new DirtyTown(dirtyTown),
                new LeftHanded(leftHanded),
            };
            
            // Only set B is offerable at first; the other sets join through OnSetUnlocked or
            // progression unlocks.
            _freeUpgrades = new List<CityUpgrade>(AllUpgrades.Where(u => u.Set == CardSet.B));
        }

        private void Start()
        {
            // Registering in Start rather than Awake lets RunManager set its own Instance in its
            // Awake first.
            RunManager.Instance.AddSetUnlockListener(this);
        }
        #endregion
    }
}
