/*
 * Runs the city's troubles, festivals and disasters. Awake builds one object per
 * inspector-assigned info asset and sorts them into master lists and working lists (free troubles,
 * free and active festivals, the disaster pool). SetRule must come first, then Load or OnDataNull,
 * both of which end in SetListeners. SetListeners hooks the RunManager turn events that count
 * festivals and pool disasters down and raise the trouble meter. The meter fires NextTrouble at
 * TroubleDay and a random pool disaster at MeterLenght. Blocker charges cancel starts, and three
 * listener lists are told of city events, meter changes and blocked starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CityEventSystem.BadConditions.Disasters;
using CityEventSystem.BadConditions.Troubles;
using CityEventSystem.Festivals;
using Classes;
using Enums;
using Interfaces;
using Managers;
using ModeSystem.Data;
using ModeSystem.Rules;
using NaughtyAttributes;
using SaveSystem.DataTypes;
using ScriptableObjects;
using ScriptableObjects.CityEvents;
using UI.UIPanels.UpgradePanel;
using UnityEngine;

namespace CityEventSystem
{
    /// <summary>
    /// Singleton event hub that also receives set unlocks from RunManager, takes mode rules through
    /// SetRule, and round-trips its lists through CityEventsData.
    /// </summary>
    public class CityEventsManager : MonoBehaviour, IHaveData<CityEventsData>, ISetUnlockEvent, IHaveRules<CityEventsRule>
    {
        [SerializeField] private TitleAndText disasterBlock;
        [SerializeField] private TitleAndText troubleBlock;
        [SerializeField] private TitleAndText nextTrouble;
        /// <summary>
        /// Static, so the value from the last SetRule is what the static GetRandomPick reads; when
        /// false that method shows no reward screen at all.
        /// </summary>
        private static bool _rewardsActive = true;
        /// <summary>
        /// Set by the first Awake only; a later instance keeps building its own lists but does not
        /// replace this reference.
        /// </summary>
        public static CityEventsManager Instance { get; private set; }
        
        /// <summary>
        /// Picked ahead of time so IncreaseTroubleMeter can preview it one meter step before it
        /// fires. It is re-picked after every trouble start or block, and on a meter reset when
        /// meter troubles are on.
        /// </summary>
        public Trouble NextTrouble { get; private set; }

        private List<Trouble> _troubles;
        /// <summary>
        /// Working copy of _troubles that NextTrouble is drawn from; a trouble is never moved out
        /// of it when it fires, so the same one can come up again.
        /// </summary>
        private List<Trouble> _freeTroubles;
        /// <summary>
        /// Master list of every festival; ids in saved data and in rule or unlock entries are
        /// looked up here.
        /// </summary>
        public List<Festival> Festivals { get; private set; }
        /// <summary>
        /// Festivals that can be offered or started; StartEvent moves a festival from here into
        /// _activeFestivals and EndEvent moves it back.
        /// </summary>
        private List<Festival> _freeFestivals;
        private List<Festival> _activeFestivals;
        public List<Disaster> Disasters { get; private set; }
        /// <summary>
        /// Disasters that SetRandomDisaster may pick and that CheckDisasters counts down; it starts
        /// as the set B disasters and grows through OnSetUnlocked.
        /// </summary>
        private List<Disaster> _disasterPool;
        /// <summary>
        /// Charges that each cancel one trouble or disaster start; AddBadConditionBlocker adds one
        /// and every blocked start spends one.
        /// </summary>
        private int _badConditionBlocker;

        /// <summary>
        /// Meter value that fires a random disaster and resets the meter.
        /// </summary>
        public int MeterLenght { get; private set; }
        /// <summary>
        /// Meter value that fires NextTrouble; one step earlier the player is shown a preview of
        /// it.
        /// </summary>
        public int TroubleDay { get; private set; }
        public bool MeterTroublesActive { get; private set; }
        /// <summary>
        /// Gate for the whole meter: the increase, decrease and reset methods do nothing while this
        /// is false.
        /// </summary>
        public bool TroubleMeterActive { get; private set; }

        /// <summary>
        /// Marks that a trouble already fired in the current meter cycle. ResetTroubleMeter and
        /// SetRandomDisaster clear it.
        /// </summary>
        public bool sessionTroubleTriggered;

        /// <summary>
        /// Running festivals and counting-down disasters; troubles are one-shot and are never added
        /// here.
        /// </summary>
        public List<CityEvent> ActiveEvents { get; } = new List<CityEvent>();
        public int TroubleMeter { get; private set; }

        /// <summary>
        /// Filled by SetRule and only used by OnDataNull to start events for a new run.
        /// </summary>
        private List<EventRule> _startingFestivals = new List<EventRule>();
        private List<EventRule> _startingDisasters = new List<EventRule>();

        
        [SerializeField] private GameObject firePrefab;
        
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo blackout;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo todayWasVeryHot;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo economicDownturn;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo ruinedPlans;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo yetAnotherOilLeak;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo luckedOut;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo smallRiots;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo boilingUp;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo markedUp;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo doubleTrouble;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo jumbledPlans;
        [SerializeField] [BoxGroup("Trouble Infos")] [Expandable] private TroubleInfo crisisOpportunity;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo fire;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo disease;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo draught;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo jobCrisis;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo organizedCrime;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo uncontrolledMigration;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo luxuryEmbargo;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo ranOutOfAsphalt;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo surgicalFailure;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo costlyMaintenance;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo inflation;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo utterlyRuinedPlans;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo troubleMagnet;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo pipeLeak;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo thunderCraze;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo uselessCongress;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo bureaucraticDisturbance;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo bureaucraticFailure;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo earthquake;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo cursed;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo peoplesWill;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo sketchyPeople;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo stupidButton;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo badPublicSchools;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo heatWave;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo backAlleys;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo toxicChemicals;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo heavyTaxes;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo doomHerald;
        
        
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo disasterEveryWeek;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo loseOneRandomResource;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo discardHandEveryDay;
        [SerializeField] [BoxGroup("Disaster Infos")] [Expandable] private DisasterInfo communistStrike;
        
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo fireAwareness;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo shopping;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo buildingFrenzy;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo saveTheWorld;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo savingAwareness;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo kidsScienceFest;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo smileIsBestMed;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo tourismDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo industryDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo educationDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo feebleAwareness;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo oktoberfest;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo mayorDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo racingEvent;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo hippieFest;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo april23;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo meditationDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo privatizationWalk;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo governmentInternshipDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo bureaucracyWeek;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo oilSearchDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo fireFestival;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo yinYangDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo flipCoinDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo forestFestival;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo junkyardFest;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo publicTransportDay;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo newCity;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo kPopConcert;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo masterMayorFest;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo rockConcert;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo madeUpHoliday;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo convention;
        [SerializeField] [BoxGroup("Festival Infos")] [Expandable] private FestivalInfo townAnniversary;

        public OrganizedCrime OrganizedCrime;
        public Disease Disease;
        public Draught Draught;
        public JobCrisis JobCrisis;
        public Fire Fire;
        public UncontrolledMigration UncontrolledMigration;
        public LuxuryEmbargo LuxuryEmbargo;
        public RanOutOfAsphalt RanOutOfAsphalt;
        public SurgicalFailure SurgicalFailure;
        public CostlyMaintenance CostlyMaintenance;
        public Inflation Inflation;
        public UtterlyRuinedPlans UtterlyRuinedPlans;
        public TroubleMagnet TroubleMagnet;
        public PipeLeak PipeLeak;
        public ThunderCraze ThunderCraze;
        public UselessCongress UselessCongress;
        public BureaucraticDisturbance BureaucraticDisturbance;
        public BureaucraticFailure BureaucraticFailure;
        public Earthquake Earthquake;
        public Cursed Cursed;
        public PeoplesWill PeoplesWill;
        public Actions.SketchyPeople SketchyPeople;
        public Actions.StupidButton StupidButton;
        public Actions.BadPublicSchools BadPublicSchools;
        public Actions.HeatWave HeatWave;
        public Actions.BackAlleys BackAlleys;
        public Actions.ToxicChemicals ToxicChemicals;
        public Actions.HeavyTaxes HeavyTaxes;
        public Actions.DoomHerald DoomHerald;
        public DisasterWeek DisasterWeek;
        public ResourceLeak ResourceLeak;
        public HandDiscardDay HandDiscardDay;
        public Actions.CommunistStrike CommunistStrike;
        
        private readonly List<ICityEventHandler> _cityEventListeners = new List<ICityEventHandler>();
        private readonly List<ITroubleMeterEvent> _troubleMeterEvents = new List<ITroubleMeterEvent>();
        private readonly List<ITroubleBlockEvent> _troubleBlockEvents = new List<ITroubleBlockEvent>();

        public void AddBlockEventListener(ITroubleBlockEvent blockEvent)
        {
            _troubleBlockEvents.Add(blockEvent);
        }

        public void RemoveBlockEventListener(ITroubleBlockEvent blockEvent)
        {
            _troubleBlockEvents.Remove(blockEvent);
        }

        private void BlockEvents()
        {
            // Iterates a copy so a listener may unsubscribe from inside OnTroubleBlock without
            // breaking the loop.
            foreach (var troubleBlockEvent in new List<ITroubleBlockEvent>(_troubleBlockEvents))
            {
                troubleBlockEvent.OnTroubleBlock();
            }
        }

        public void AddCityEventListener(ICityEventHandler cityEventHandler)
        {
            _cityEventListeners.Add(cityEventHandler);
        }

        public void RemoveCityEventListener(ICityEventHandler cityEventHandler)
        {
            _cityEventListeners.Remove(cityEventHandler);
        }

        private void CityEventListenerEvents(CityEvent cityEvent)
        {
            // Copy for the same reason as in BlockEvents. The event may be null, as after
            // ClearAllCondition.
            foreach (var eventListener in new List<ICityEventHandler>(_cityEventListeners))
            {
                eventListener.OnCityEventAction(cityEvent);
            }
        }

        public void AddTroubleMeterListener(ITroubleMeterEvent troubleMeterEvent)
        {
            _troubleMeterEvents.Add(troubleMeterEvent);
        }

        public void RemoveTroubleMeterListener(ITroubleMeterEvent troubleMeterEvent)
        {
            _troubleMeterEvents.Remove(troubleMeterEvent);
        }

        /// <summary>
        /// gain is true only when IncreaseTroubleMeter raised the meter without reaching
        /// MeterLenght; decreases, resets and loads send false.
        /// </summary>
        private void TroubleMeterEvents(bool gain = false)
        {
            foreach (var troubleMeterEvent in _troubleMeterEvents)
            {
                troubleMeterEvent.OnTroubleMeterEvent(gain);
            }
        }
        /// <summary>
        /// Builds the fixed set of event objects every run starts from; Load and OnDataNull then
        /// adjust the working lists.
        /// </summary>
        private void Awake()
        {
            if(Instance == null) {
                Instance = this;
            }
            _troubles = new List<Trouble>
            {
                new Blackout(blackout),
                new TodayWasVeryHot(todayWasVeryHot),
                new EconomicDownturn(economicDownturn),
                new RuinedPlans(ruinedPlans),
                new YetAnotherOilLeak(yetAnotherOilLeak),
                new LuckedOut(luckedOut),
                new SmallRiots(smallRiots),
                new BoilingUp(boilingUp),
                new MarkedUp(markedUp),
                new DoubleTrouble(doubleTrouble),
                new JumbledPlans(jumbledPlans),
                new CrisisOpportunity(crisisOpportunity)
            };
            // A separate list, so picking and shuffling never reorder the master list.
            _freeTroubles = new List<Trouble>(_troubles);
            // Chosen here so NextTrouble is never null when the meter first previews it.
            NextTrouble = _freeTroubles.PickRandom();
            Festivals = new List<Festival>
            {
                new FireAwarenessDay(fireAwareness),
                new ShoppingFestival(shopping),
                new BuildingFrenzy(buildingFrenzy),
                new SaveTheWorldDay(saveTheWorld),
                new SavingsAwareness(savingAwareness),
                new KidsScienceFestival(kidsScienceFest),
                new SitBestMedicine(smileIsBestMed),
                new EducationDay(educationDay),
                new IndustryDay(industryDay),
                new TourismDay(tourismDay),
                new FeebleAwareness(feebleAwareness),
                new Oktoberfest(oktoberfest),
                new MayorDay(mayorDay),
                new RacingEvent(racingEvent),
                new HippieFest(hippieFest),
                new April23(april23),
                new MeditationDay(meditationDay),
                new PrivatizationWalk(privatizationWalk),
                new GovernmentInternshipDay(governmentInternshipDay),
                new BureaucracyWeek(bureaucracyWeek),
                new OilSearchDay(oilSearchDay),
                new FireFestival(fireFestival),
                new YinYangDay(yinYangDay),
                new FlipCoinDay(flipCoinDay),
                new ForestFestival(forestFestival),
                new JunkyardFest(junkyardFest),
                new PublicTransportDay(publicTransportDay),
                new NewCity(newCity),
                new KPopFest(kPopConcert),
                new MasterMayorFest(masterMayorFest),
                new RockConcert(rockConcert),
                new MadeUpHoliday(madeUpHoliday),
                new Convention(convention),
                new TownAnniversary(townAnniversary)
            };
            // Only set A festivals that are not custom start free. Festivals of other sets come in
            // through OnSetUnlocked, progression unlocks in OnDataNull, or saved data in Load.
            _freeFestivals = new List<Festival>(Festivals).Where(f => f.Set == CardSet.A && !f.customEvent).ToList();
            _activeFestivals = new List<Festival>();
            Fire = new Fire(fire, firePrefab);
            OrganizedCrime = new OrganizedCrime(organizedCrime);
            Disease = new Disease(disease);
            Draught = new Draught(draught);
            JobCrisis = new JobCrisis(jobCrisis);
            UncontrolledMigration = new UncontrolledMigration(uncontrolledMigration, 1003, CityResources.Safety * 2);
            LuxuryEmbargo = new LuxuryEmbargo(luxuryEmbargo);
            RanOutOfAsphalt = new RanOutOfAsphalt(ranOutOfAsphalt);
            SurgicalFailure = new SurgicalFailure(surgicalFailure);
            CostlyMaintenance = new CostlyMaintenance(costlyMaintenance);
            Inflation = new Inflation(inflation);
            UtterlyRuinedPlans = new UtterlyRuinedPlans(utterlyRuinedPlans);
            TroubleMagnet = new TroubleMagnet(troubleMagnet);
            PipeLeak = new PipeLeak(pipeLeak);
            ThunderCraze = new ThunderCraze(thunderCraze);
            UselessCongress = new UselessCongress(uselessCongress);
            BureaucraticDisturbance = new BureaucraticDisturbance(bureaucraticDisturbance);
            BureaucraticFailure = new BureaucraticFailure(bureaucraticFailure);
            Earthquake = new Earthquake(earthquake);
            Cursed = new Cursed(cursed);
            PeoplesWill = new PeoplesWill(peoplesWill);
            SketchyPeople = new Actions.SketchyPeople(sketchyPeople);
            StupidButton = new Actions.StupidButton(stupidButton);
            BadPublicSchools = new Actions.BadPublicSchools(badPublicSchools);
            HeatWave = new Actions.HeatWave(heatWave);
            BackAlleys = new Actions.BackAlleys(backAlleys);
            ToxicChemicals = new Actions.ToxicChemicals(toxicChemicals);
            HeavyTaxes = new Actions.HeavyTaxes(heavyTaxes);
            DoomHerald = new Actions.DoomHerald(doomHerald);
            DisasterWeek = new DisasterWeek(disasterEveryWeek);
            ResourceLeak = new ResourceLeak(loseOneRandomResource);
            HandDiscardDay = new HandDiscardDay(discardHandEveryDay);
            CommunistStrike = new Actions.CommunistStrike(communistStrike);
            Disasters = new List<Disaster>
            {
                Fire, OrganizedCrime, Disease, Draught, JobCrisis, UncontrolledMigration, LuxuryEmbargo, RanOutOfAsphalt,
                SurgicalFailure, CostlyMaintenance, Inflation, UtterlyRuinedPlans, TroubleMagnet, PipeLeak, ThunderCraze,
                UselessCongress, BureaucraticDisturbance, BureaucraticFailure, Earthquake, Cursed, PeoplesWill,
                SketchyPeople, StupidButton, BadPublicSchools, HeatWave, BackAlleys, ToxicChemicals, HeavyTaxes, DoomHerald, DisasterWeek, ResourceLeak, HandDiscardDay, CommunistStrike
            };
            // Only set B disasters are eligible at first; other sets join through OnSetUnlocked or
            // Load.
            _disasterPool = new List<Disaster>(Disasters.Where(d => d.Set == CardSet.B).ToList());
        }

        /// <summary>
        /// Called once, at the end of Load or OnDataNull, so TroubleMeterActive from SetRule is
        /// already known here.
        /// </summary>
        private void SetListeners()
        {
            // Festivals are counted down before disasters at each turn start, by order of
            // registration.
            RunManager.OnTurnStartPermanentEvents.AddListener(CheckFestivals);
            RunManager.OnTurnStartPermanentEvents.AddListener(CheckDisasters);
            RunManager.Instance.AddSetUnlockListener(this);
            if (TroubleMeterActive)
            {
                // The meter increase is attached to turn-start events only when a turn ends, not
                // at setup time.
                RunManager.OnTurnEndEvents.AddListener(() =>
                {
                    RunManager.OnTurnStartPermanentEvents.AddListener(IncreaseTroubleMeter);
                });
            }
            _freeTroubles.Shuffle();
        }

        /// <summary>
        /// Does nothing when no festival is free. Custom festivals are left out of the offer, and
        /// the rest are shuffled before being handed to the pick panel by reference along with the
        /// questReward flag.
        /// </summary>
        public void GetFestivalPickScreen(bool questReward = false)
        {
            if (_freeFestivals.Count < 1)
            {
                return;
            }
            var randomFestivals = new List<Festival>(_freeFestivals.Where(f => !f.customEvent).ToList());
            randomFestivals.Shuffle();
            CardPickPanel.Instance.GetPick(ref randomFestivals, questReward);
        }
        
        /// <summary>
        /// Fires the pre-picked NextTrouble rather than drawing a new one, at most once per meter
        /// cycle.
        /// </summary>
        public void SetRandomTrouble()
        {
            if (sessionTroubleTriggered)
            {
                return;
            }
            if (_freeTroubles.Count < 1)
            {
                return;
            }

            var trouble = NextTrouble;
            // Set before StartEvent, so a trouble cancelled by a blocker charge still counts as
            // this cycle's trouble.
            sessionTroubleTriggered = true;
            StartEvent(trouble);
        }

        public void SetRandomDisaster()
        {
            // Candidates are pool disasters that are not running, not custom, and whose
            // MinGainLevel is at or below the city's active level.
            var availableDisasters = _disasterPool.Where(d => !d.Active && d.MinGainLevel <= CityLevelManager.Instance.activeLevel && !d.customEvent).ToArray();

            if (availableDisasters.Length < 1)
            {
                return;
            }

            // The integer Range excludes its upper bound: with 3 candidates it returns 0, 1 or 2,
            // each with equal chance.
            var randomDisaster = availableDisasters[UnityEngine.Random.Range(0, availableDisasters.Length)];
            
            StartEvent(randomDisaster, -1, true, true);
            // A disaster ends the cycle, so a trouble may fire again in the next one.
            sessionTroubleTriggered = false;
        }

        /// <summary>
        /// Unlike GetFestivalPickScreen, this draws from all free festivals with no customEvent
        /// filter and starts the pick with its default countdown.
        /// </summary>
        public void SetRandomFestival()
        {
            if (_freeFestivals.Count < 1)
            {
                return;
            }
            var randomFestival = _freeFestivals.PickRandom();
            StartEvent(randomFestival, -1);
        }
        /// <summary>
        /// A blocker charge wins over the trouble: the charge is spent, block listeners and the
        /// block message fire, NextTrouble is re-drawn, and the trouble's OnStart is never called.
        /// </summary>
        private void StartEvent(Trouble trouble)
        {
            if (_badConditionBlocker > 0)
            {
                _badConditionBlocker--;
                BlockEvents();
                MessageManager.Instance.ShowMessage(troubleBlock.title, troubleBlock.text);
                NextTrouble = _freeTroubles.PickRandom();
                return;
            }
            // On a normal start, NextTrouble is re-drawn right after OnStart, so the one just
            // fired may be drawn again.
            trouble.OnStart();
            NextTrouble = _freeTroubles.PickRandom();
            MessageManager.Instance.ShowWarningMessage(trouble.Name, trouble.Description);
            if (trouble.Sound != null)
            {
                SoundManager.Instance.PlayClip(trouble.Sound, trouble.VolumeMultiplier);
            }
            CityEventListenerEvents(trouble);
        }

        /// <summary>
        /// countdown -1 keeps whatever Countdown the disaster has after SetActive; any other value
        /// replaces it. showMessage false only hides the warning, while sound and listener calls
        /// still happen.
        /// </summary>
        public void StartEvent(Disaster disaster, int countdown = -1, bool solvable = true, bool showMessage = true)
        {
            // Checked before the blocker, so starting a disaster that is already running spends no
            // charge.
            if (disaster.Active)
            {
                return;
            }
            if (_badConditionBlocker > 0)
            {
                _badConditionBlocker--;
                BlockEvents();
                MessageManager.Instance.ShowMessage(disasterBlock.title, disasterBlock.text);
                return;
            }
            disaster.SetActive();
            // Assigned after SetActive, so the caller's solvable value is the one that stays.
            disaster.solvable = solvable;
            if (countdown != -1)
            {
                disaster.Countdown = countdown;
            }
            if (disaster.Sound != null)
            {
                SoundManager.Instance.PlayClip(disaster.Sound, disaster.VolumeMultiplier);
            }
            if (showMessage)
            {
                MessageManager.Instance.ShowWarningMessage(disaster.Name, disaster.Description);
            }
            // A countdown below 1 ends the disaster at once. Passing 0 gives SetActive, EndEvent
            // (which calls the listeners), then the listener call below, so listeners are called
            // twice.
            if (disaster.Countdown < 1)
            {
                EndEvent(disaster);
            }
            else
            {
                ActiveEvents.Add(disaster);
            }
            CityEventListenerEvents(disaster);
        }

        /// <summary>
        /// SetInactive and the listener call happen even for a disaster that was not running;
        /// removing it from ActiveEvents then simply finds nothing.
        /// </summary>
        public void EndEvent(Disaster disaster)
        {
            disaster.SetInactive();
            ActiveEvents.Remove(disaster);
            CityEventListenerEvents(disaster);
        }

        /// <summary>
        /// Ignores festivals already running. Removing from _freeFestivals finds nothing for a
        /// festival started while not free, such as a rule-started one from a locked set.
        /// </summary>
        public void StartEvent(Festival festival, int countdown = -1, bool showMessage = true)
        {
            if (_activeFestivals.Contains(festival))
            {
                return;
            }
            _freeFestivals.Remove(festival);
            _activeFestivals.Add(festival);
            ActiveEvents.Add(festival);
            
            // -1 means use the festival's own default length through ResetCountDown; any other
            // value sets the turns directly.
            if (countdown == -1)
            {
                festival.ResetCountDown();
            }
            else
            {
                festival.Countdown = countdown;
            }
            festival.OnStart();
            if (festival.Sound != null)
            {
                SoundManager.Instance.PlayClip(festival.Sound, festival.VolumeMultiplier);
            }
            // Custom festivals never show the start message, and others show it only when
            // showMessage is true.
            if(!festival.customEvent & showMessage)
                MessageManager.Instance.ShowMessage(festival.Name, festival.Description);
            CityEventListenerEvents(festival);
        }

        /// <summary>
        /// OnEnd runs before the lists change. The festival is then put back in _freeFestivals, so
        /// it can be offered again even if it was never free before.
        /// </summary>
        public void EndEvent(Festival festival)
        {
            festival.OnEnd();
            ActiveEvents.Remove(festival);
            _activeFestivals.Remove(festival);
            _freeFestivals.Add(festival);
            CityEventListenerEvents(festival);
        }

        /// <summary>
        /// Ends every pool disaster whether active or not, then calls the listeners once more with
        /// null as a general refresh.
        /// </summary>
        public void ClearAllCondition()
        {
            foreach (var condition in _disasterPool)
            {
                EndEvent(condition);
            }
            CityEventListenerEvents(null);
        }

        /// <summary>
        /// Example with TroubleDay 5 and MeterLenght 8: at 4 the next trouble is previewed, at 5 it
        /// fires, and at 8 a disaster starts and the meter resets. The comparisons are exact, so
        /// each trigger fires only on the increment that lands on that value.
        /// </summary>
        public void IncreaseTroubleMeter()
        {
            if(!TroubleMeterActive)
                return;
            TroubleMeter += 1;
            
            if (MeterTroublesActive && !sessionTroubleTriggered)
            {
                if (TroubleMeter == TroubleDay - 1)
                {
                    // The null-conditional calls let a missing name or description show as empty
                    // text.
                    MessageManager.Instance.ShowMessage(nextTrouble.title.ToString(), $"<b>{NextTrouble.Name?.ToString()}</b>" + "\n\n" + NextTrouble.Description?.ToString());
                }
                else if (TroubleMeter == TroubleDay)
                {
                    SetRandomTrouble();
                }
            }
            
            // The reset sends its own meter event with gain false, so this path returns before the
            // gain event.
            if (TroubleMeter == MeterLenght)
            {
                SetRandomDisaster();
                ResetTroubleMeter();
                return;
            }
            TroubleMeterEvents(true);
        }

        /// <summary>
        /// A meter at 0 or 1 goes through ResetTroubleMeter instead of dropping by one. That resets
        /// it to 0, re-picks NextTrouble and clears the session flag; 1 becomes 0 this way rather
        /// than by subtraction.
        /// </summary>
        public void DecreaseTroubleMeter()
        {
            if(!TroubleMeterActive)
                return;
            if (TroubleMeter < 2)
            {
                ResetTroubleMeter();
                return;
            }
            TroubleMeter -= 1;
            TroubleMeterEvents();
        }

        /// <summary>
        /// Besides zeroing the meter, starts a new cycle: a fresh NextTrouble when meter troubles
        /// are on, and the trouble flag cleared.
        /// </summary>
        public void ResetTroubleMeter()
        {
            if(!TroubleMeterActive)
                return;
            if (MeterTroublesActive)
            {
                NextTrouble = _freeTroubles.PickRandom();
            }
            TroubleMeter = 0;
            sessionTroubleTriggered = false;
            TroubleMeterEvents();
        }

        /// <summary>
        /// Range(0, 100) gives 0 to 99. Values 0 to 44 (45%) open the festival pick, 45 to 94 (50%)
        /// open a card pick, and 95 to 99 (5%) open an upgrade pick. The festival screen shows
        /// nothing if no festival is free.
        /// </summary>
        public static void GetRandomPick(bool questReward = false)
        {
            if (!_rewardsActive)
                return;
            var random = UnityEngine.Random.Range(0, 100);
            if (random < 45)
            {
                Instance.GetFestivalPickScreen(questReward);
            }
            else if(random < 95)
            {
                DeckManager.Instance.GetCardPick(questReward);
            }
            else
            {
                UpgradeManager.Instance.UpgradePickScreen(questReward);
            }
        }

        /// <summary>
        /// Charges stack: three calls cancel the next three trouble or disaster starts, in whatever
        /// order they come.
        /// </summary>
        public void AddBadConditionBlocker()
        {
            _badConditionBlocker++;
        }
        
        
        private void CheckFestivals()
        {
            if (_activeFestivals.Count < 1)
            {
                return;
            }

            // Iterates a copy because EndEvent removes from _activeFestivals. The countdown drops
            // before the check, so a festival started with 3 gets OnEveryTurn at 2 and at 1, then
            // ends when it reaches 0.
            foreach (var festival in new List<Festival>(_activeFestivals))
            {
                festival.Countdown -= 1;
                if (festival.Countdown < 1)
                {
                    EndEvent(festival);
                }
                else
                {
                    festival.OnEveryTurn();
                }
            }
        }

        private void CheckDisasters()
        {
            // Only active disasters in _disasterPool are counted down here; the snapshot list
            // allows EndEvent during the loop.
            var activeConditions = _disasterPool.Where(d => d.Active).ToList();
            if(activeConditions.Count < 1)
                return;

            foreach (var condition in activeConditions)
            {
                // Same order as for festivals: decrement first, end at below 1, otherwise run the
                // per-turn effect.
                condition.Countdown -= 1;
                if (condition.Countdown < 1)
                {
                    EndEvent(condition);
                }
                else
                {
                    condition.OnEveryTurn();
                }
            }
        }


        public void OnSetUnlocked(CardSet set)
        {
            // Adds the newly unlocked set to both pools and skips entries already present, so
            // unlocking the same set twice adds nothing. A running festival joins the free pool
            // when it ends.
            foreach (var disaster in Disasters.Where(d => d.Set == set).ToList().Where(d => !_disasterPool.Contains(d)).ToList())
            {
                _disasterPool.Add(disaster);
            }
            foreach (var festival in Festivals.Where(f => f.Set == set).ToList().Where(f => !_freeFestivals.Contains(f) && !_activeFestivals.Contains(f)).ToList())
            {
                _freeFestivals.Add(festival);
            }
        }

        /// <summary>
        /// Rebuilds the pool and the free festivals from saved ids. Each lookup uses First, which
        /// throws if an id no longer matches any disaster or festival. NextTrouble and
        /// sessionTroubleTriggered are not in the save and keep their Awake and default values.
        /// </summary>
        public void Load(CityEventsData data)
        {
            _disasterPool.Clear();
            foreach (var disasterData in data.disasterPool)
            {
                var disaster = Disasters.First(d => d.Id == disasterData.id);
                _disasterPool.Add(disaster);
            }
            // Active disasters get their state restored and are added to ActiveEvents, but pool
            // membership comes only from the saved pool list.
            foreach (var disasterData in data.activeDisasters)
            {
                var disaster = Disasters.First(d => d.Id == disasterData.id);
                disaster.Load(disasterData);
                ActiveEvents.Add(disaster);
            }
            _freeFestivals.Clear();
            foreach (var festivalData in data.freeFestivals)
            {
                var festival = Festivals.First(f => f.Id == festivalData.id);
                _freeFestivals.Add(festival);
            }
            // Appended to the empty list made in Awake, so running festivals are restored
            // alongside, not replacing, the free ones.
            foreach (var festivalData in data.activeFestivals)
            {
                var festival = Festivals.First(f => f.Id == festivalData.id);
                festival.Load(festivalData);
                _activeFestivals.Add(festival);
                ActiveEvents.Add(festival);
            }

            _badConditionBlocker = data.badConditionBlocker;
            TroubleMeter = data.troubleMeter;
            // Sends a non-gain meter event so listeners show the loaded meter value.
            TroubleMeterEvents();
            SetListeners();
        }

        /// <summary>
        /// New-run path. Progression-unlocked festivals are added to the free list, then the rule's
        /// starting festivals and disasters are started with messages hidden. The starts go through
        /// the normal StartEvent methods, so a starting festival leaves the free list and a
        /// disaster with countdown 0 ends at once.
        /// </summary>
        public void OnDataNull()
        {
            foreach (var unlock in ProgressionManager.Instance.GetUnlockedList().Where(m => m.type == UnlockType.Festival))
            {
                _freeFestivals.Add(Festivals.First(festival => festival.Id == unlock.value));
            }
            foreach (var festivalRule in _startingFestivals)
            {
                if (festivalRule.customCountdown)
                {
                    StartEvent(Festivals.First(f => f.Id == festivalRule.id), festivalRule.countdown, false);
                }
                else
                {
                    StartEvent(Festivals.First(f => f.Id == festivalRule.id), showMessage: false);
                }

            }
            foreach (var disasterRule in _startingDisasters)
            {
                if (disasterRule.customCountdown)
                {
                    // The rule's solvable value is passed in both branches; only the countdown
                    // depends on customCountdown.
                    StartEvent(Disasters.First(d => d.Id == disasterRule.id), disasterRule.countdown, disasterRule.solvable, false);
                }
                else
                {
                    StartEvent(Disasters.First(d => d.Id == disasterRule.id), solvable: disasterRule.solvable, showMessage: false);
                }

            }
            SetListeners();
        }

        /// <summary>
        /// The pool is saved in full, and its active members are saved a second time with their
        /// state, because Load takes pool membership from one list and disaster state from the
        /// other. Active disasters outside the pool are not written.
        /// </summary>
        public CityEventsData GetData()
        {
            var savedDisasters = new List<Disaster>(_disasterPool)
                .Select(d => d.GetData()).ToList();
            var savedActiveDisasters = new List<Disaster>(_disasterPool.Where(d => d.Active))
                .Select(d => d.GetData()).ToList();
            var savedActiveFestivals = new List<Festival>(_activeFestivals)
                .Select(f => f.GetData()).ToList();
            var savedFreeFestivals = new List<Festival>(_freeFestivals).Select(f => f.GetData()).ToList();
            return new CityEventsData()
            {
                activeDisasters = savedActiveDisasters,
                disasterPool = savedDisasters,
                activeFestivals = savedActiveFestivals,
                freeFestivals = savedFreeFestivals,
                badConditionBlocker = _badConditionBlocker,
                troubleMeter = TroubleMeter
            };
        }

        /// <summary>
        /// Has to run before Load or OnDataNull: SetListeners reads TroubleMeterActive and
        /// OnDataNull reads the starting event lists set here.
        /// </summary>
        public void SetRule(CityEventsRule rule)
        {
            // Static field, so the reward switch is shared by every caller of GetRandomPick.
            _rewardsActive = rule.rewardsActive;
            TroubleMeterActive = rule.troubleMeterActive;
            MeterLenght = rule.meterLenght;
            TroubleDay = rule.troubleDay;
            MeterTroublesActive = rule.troublesActive;
            _startingFestivals = rule.startingFestivals;
            _startingDisasters = rule.startingDisasters;
        }
        
    }
}
