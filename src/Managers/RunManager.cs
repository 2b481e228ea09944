/*
 * Runs one play session as a loop of days. Start restores the run from save data, which first
 * applies the game mode's rules to every subsystem and then either loads their saved state or
 * resets them. It then listens for played cards and end-game cards and registers permanent
 * turn-start listeners that draw cards and offer early picks. Each call to EndTurnAndStartNew
 * fires the turn-end hooks, checks the loss and day-limit conditions, starts the next day and
 * saves the snapshot built by GetData. Static UnityEvents carry turn hooks that outlive this
 * instance, so ClearStatics must reset them when restarting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using Classes;
using DG.Tweening;
using GridSystem;
using Interfaces;
using ModeSystem;
using NaughtyAttributes;
using PerkSystem;
using SaveSystem.DataTypes;
using ScriptableObjects.CardInfos;
using Steamworks.NET;
using UI.UIPanels;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Managers
{
    /// <summary>
    /// Scene singleton that receives card-play callbacks from HandManager and end-game-card
    /// callbacks from MapManager, and is saved and restored as RunData.
    /// </summary>
    public class RunManager : MonoBehaviour, ICardPlayEvent, IHaveData<RunData>, IEndGameCardPlayedEvent
    {
        /// <summary>
        /// Set in Awake; a later duplicate removes its own component instead.
        /// </summary>
        public static RunManager Instance { get; private set; }

        /// <summary>
        /// Cleared by GameOver; EndTurnAndStartNew checks it before saving a snapshot.
        /// </summary>
        public bool GameActive { get; private set; } = true;
        /// <summary>
        /// Taken from the game mode in Load; when false, StartTurn never advances ActiveTurn.
        /// </summary>
        public bool DaysActive { get; private set; } = true;

        /// <summary>
        /// Day counter: 0 on a fresh run, so Start calls StartTurn, which makes it 1 when days are
        /// active; restored from RunData.day on load.
        /// </summary>
        public int ActiveTurn { get; private set; }
        /// <summary>
        /// Base plus extra draws, e.g. base 2 with ChangeDrawCountBy(1) gives 3.
        /// </summary>
        public int CardDrawCount => cardDrawCount + _additionalCardDrawCount;
        /// <summary>
        /// This and PlayedBuildingCardInTurn are reset by StartTurn; PlayedEndGameCard below counts
        /// across the whole run and is saved.
        /// </summary>
        public int PlayedCardInTurn { get; private set; }
        public int PlayedEndGameCard { get; private set; }
        public int PlayedBuildingCardInTurn { get; private set; }
        /// <summary>
        /// The multiplier applies only when read and the result is truncated, e.g. _vote 7 with
        /// multiplier 1.5 gives 10.5, read as 10.
        /// </summary>
        public int Vote => (int)(_vote * _voteMultiplier);

        /// <summary>
        /// Cleared for 2.5 seconds by NewTurnCooldown, so EndTurnAndStartNew calls made within that
        /// window are ignored.
        /// </summary>
        private bool _newTurnReady = true;

        private float _voteMultiplier = 1;

        /// <summary>
        /// One-shot hooks: StartTurn and EndTurn clear these right after invoking them, so each
        /// listener fires once. The permanent pair below keeps its listeners until ClearStatics.
        /// </summary>
        public static readonly UnityEvent OnTurnStartEvents = new();
        public static readonly UnityEvent OnTurnEndEvents = new();

        public static readonly UnityEvent OnTurnStartPermanentEvents = new();
        public static readonly UnityEvent OnTurnEndPermanentEvents = new();

        /// <summary>
        /// Static, so it keeps the last chosen mode across reloads; Load replaces it from saved
        /// data or falls back to the first mode only while it is null.
        /// </summary>
        public static GameMode gameMode;
        /// <summary>
        /// When enabled, ControlGameOver ends the run as a non-failure once ActiveTurn reaches
        /// _maxDay.
        /// </summary>
        private bool _maxDayEnable;
        private int _maxDay;
        
        [SerializeField]
        private int cardDrawCount = 2;

        [SerializeField] private EndGameScreenPanel winInfoPanel;
        [SerializeField] private AudioClip gameOverSound;

        /// <summary>
        /// Decides which achievement OnEndGameCardPlayed grants; saved with the run.
        /// </summary>
        public Enums.CardSet activeEndGameSet;
        private readonly List<IGameOverEvent> _gameOverEvents = new();
        private readonly List<IDrawCountChanged> _drawCountChangedEvents = new();
        private readonly List<ISetUnlockEvent> _setUnlockEvents = new();

        private int _additionalCardDrawCount;

        /// <summary>
        /// Starting sets for a new run; Load replaces the list with a copy of the saved sets.
        /// </summary>
        private List<Enums.CardSet> _activeSets = new List<Enums.CardSet>{Enums.CardSet.B, Enums.CardSet.C, Enums.CardSet.D};
        public List<Enums.CardSet> ActiveSets => _activeSets;
        
        public void AddSetUnlockListener(ISetUnlockEvent setUnlockEvent) => _setUnlockEvents.Add(setUnlockEvent);
        public void RemoveSetUnlockListener(ISetUnlockEvent setUnlockEvent) => _setUnlockEvents.Remove(setUnlockEvent);
        private void SetUnlockEvents(Enums.CardSet set)
        {
            // Notifying over a copy lets a listener unsubscribe during its callback without
            // breaking the enumeration; the draw-count and game-over notifiers below do the same.
            foreach (var setUnlockEvent in new List<ISetUnlockEvent>(_setUnlockEvents)) setUnlockEvent.OnSetUnlocked(set);
        }

        public void AddDrawCountListener(IDrawCountChanged drawCountChanged) => _drawCountChangedEvents.Add(drawCountChanged);
        public void RemoveDrawCountListener(IDrawCountChanged drawCountChanged) => _drawCountChangedEvents.Remove(drawCountChanged);
        private void CardDrawCountChangedEvents()
        {
            foreach (var drawCountChanged in new List<IDrawCountChanged>(_drawCountChangedEvents)) drawCountChanged.OnDrawCountChanged();
        }

        public void AddGameOverListener(IGameOverEvent gameOverEvent) => _gameOverEvents.Add(gameOverEvent);
        public void RemoveGameOverListener(IGameOverEvent gameOverEvent) => _gameOverEvents.Remove(gameOverEvent);

        public ParticleSystem voteParticle;
        private void GameOverEvents()
        {
            foreach (var gameOverEvent in new List<IGameOverEvent>(_gameOverEvents)) gameOverEvent.OnGameOver();
        }

        /// <summary>
        /// Destroy(this) removes only this component, not its GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance == null) Instance = this;
            else Destroy(this);
        }

        private void Start()
        {
            // Loading comes first so the mode rules, ActiveTurn and draw counts are set before
            // listeners are added and the first turn is started.
            Load(GameManager.Instance.GetSaveData().runData);
            HandManager.Instance.AddCardPlayListener(this);
            MapManager.Instance.AddEndGameCardEvent(this);
            PlayerUI.Instance.UpdateUI();

            // Only a fresh run starts a turn here, and this happens before the draw and pick
            // listeners below are registered, so they do not run for this first StartTurn.
            if (ActiveTurn == 0) StartTurn();

            OnTurnStartPermanentEvents.AddListener(() =>
            {
                // Nothing is drawn when the combined count is below 1; otherwise base and extra
                // cards are drawn in two calls that differ only in the second flag.
                if (cardDrawCount + _additionalCardDrawCount < 1) return;

                DeckManager.Instance.DrawCard(cardDrawCount, false, false);

                if (_additionalCardDrawCount > 0)
                    DeckManager.Instance.DrawCard(_additionalCardDrawCount, true, false);
            });

            // Added after the draw listener, so each turn's pick is offered after that turn's
            // draw.
            OnTurnStartPermanentEvents.AddListener(StartPickController);

            PlayerUI.Instance.UpdateUI();
        }

        private int _vote;

        /// <summary>
        /// Turns 2 to 8 each offer a shuffled pick of non-sticky cards from a different filter.
        /// These are B or D buildings with population on turn 2, B or D buildings costing under 5
        /// on turn 3, and B action cards on turn 4. Turns 5 to 8 offer B or C buildings that give
        /// water, electricity, environment and safety respectively. Load also calls this so a
        /// restored run re-offers its day's pick.
        /// </summary>
        private void StartPickController()
        {
            if (ActiveTurn == 2) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is BuildingCardInfo { population: > 0 } b &&
                        (b.cardSet == Enums.CardSet.B || b.cardSet == Enums.CardSet.D) &&
                        !c.sticky).ToList().Shuffle(), false);
            }
            
            if (ActiveTurn == 3) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is BuildingCardInfo { cost: < 5 } b &&
                        (b.cardSet == Enums.CardSet.B || b.cardSet == Enums.CardSet.D) &&
                        !c.sticky).ToList().Shuffle(), false);
            }
            
            if (ActiveTurn == 4) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is ActionCardInfo && c.cardSet == Enums.CardSet.B &&
                        !c.sticky).ToList().Shuffle(), false);
            }
            
            if (ActiveTurn == 5) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is BuildingCardInfo b &&
                        (c.cardSet == Enums.CardSet.B || c.cardSet == Enums.CardSet.C) &&
                        !c.sticky &&
                        b.resources.water > 0).ToList().Shuffle(), false);
            }
            
            if (ActiveTurn == 6) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is BuildingCardInfo b &&
                        (c.cardSet == Enums.CardSet.B || c.cardSet == Enums.CardSet.C) &&
                        !c.sticky &&
                        b.resources.electricity > 0).ToList().Shuffle(), false);
            }
            
            if (ActiveTurn == 7) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is BuildingCardInfo b &&
                        (c.cardSet == Enums.CardSet.B || c.cardSet == Enums.CardSet.C) &&
                        !c.sticky &&
                        b.resources.environment > 0).ToList().Shuffle(), false);
            }
            
            if (ActiveTurn == 8) {
                CardPickPanel.Instance.GetPick(
                    DeckManager.Instance.AllCards.Where(c =>
                        c is BuildingCardInfo b &&
                        (c.cardSet == Enums.CardSet.B || c.cardSet == Enums.CardSet.C) &&
                        !c.sticky &&
                        b.resources.safety > 0).ToList().Shuffle(), false);
            }

            // When reached from Load, the listener is not yet registered, so for a run restored
            // past day 8 the removal takes effect on the next turn start.
            if (ActiveTurn > 8) OnTurnStartPermanentEvents.RemoveListener(StartPickController);
        }

        /// <summary>
        /// HandManager callback; both counters start again from zero in StartTurn.
        /// </summary>
        public void OnCardPlay(Card card)
        {
            PlayedCardInTurn++;
            if (card is BuildingCard) PlayedBuildingCardInTurn++;
        }

        /// <summary>
        /// fail is passed through to the game-over panel, and ignoreEvents skips notifying
        /// IGameOverEvent listeners.
        /// </summary>
        public void GameOver(bool fail = true, bool ignoreEvents = false)
        {
            GameActive = false;
            SoundManager.Instance.PlayClip(gameOverSound);

            if (!ignoreEvents) GameOverEvents();

            // The 250 bonus applies only when every grid tile is filled.
            var fullGridBonus = MapManager.Instance.GridMap.GetAllTiles().All(t => t.Filled) ? 250 : 0;
            var population = ResourceManager.Instance.Population;
            // Clamping to 0..50000 keeps a negative resource total from lowering the score.
            var resourceSum = Mathf.Clamp(ResourceManager.Instance.Resources.Total, 0, 50000);
            var progressionManager = ProgressionManager.Instance;
            var totalScore = Vote + population + resourceSum + fullGridBonus;

            // Scores under 16 earn nothing: the panel shows zeros and no XP is added, e.g. vote 5,
            // population 6, resources 4 and no bonus give 15.
            if (totalScore < 16)
            {
                GameOverPanel.Instance.SetScores(0, 0, 0, 0, progressionManager.Xp, fail);
            }
            else
            {
                // Read before AddXp so the panel receives the XP held before this run's gain.
                var previousXp = ProgressionManager.Instance.Xp;
                ProgressionManager.Instance.AddXp(Vote + population + resourceSum + fullGridBonus);
                GameOverPanel.Instance.SetScores(Vote, population, resourceSum, fullGridBonus, previousXp, fail);
            }
            
            UIManager.Instance.OpenPanel(GameOverPanel.Instance);

            var currentSave = GameManager.Instance.GetSaveData();
            // The int overload of Save is called only when the total beats the stored high score;
            // the parameterless Save runs in every case.
            if (totalScore > currentSave.highScore) GameManager.Instance.Save(totalScore);
            
            GameManager.Instance.Save();
        }

        public void AddVote(int vote)
        {
            // The raw count is stored; the mode multiplier is applied only through Vote.
            _vote += vote;
            voteParticle.Emit(vote);
        }

        public void ChangeDrawCountBy(int value)
        {
            // value may be negative; draw-count listeners are notified after every change.
            _additionalCardDrawCount += value;
            CardDrawCountChangedEvents();
        }

        public void UnlockSet(Enums.CardSet set)
        {
            // An already active set is ignored and raises no unlock event.
            if (_activeSets.Contains(set)) return;
            _activeSets.Add(set);
            SetUnlockEvents(set);
        }

        /// <summary>
        /// Counters are reset before the listeners run, so turn-start handlers see a clean turn.
        /// </summary>
        private void StartTurn()
        {
            PlayedCardInTurn = 0;
            PlayedBuildingCardInTurn = 0;

            // With days inactive, ActiveTurn never changes, so the day-numbered picks and the
            // max-day check see the same day every turn.
            if(DaysActive) ActiveTurn++;
            OnTurnStartPermanentEvents?.Invoke();
            OnTurnStartEvents?.Invoke();
            OnTurnStartEvents?.RemoveAllListeners();
        }

        private void EndTurn()
        {
            OnTurnEndPermanentEvents?.Invoke();
            OnTurnEndEvents?.Invoke();
            OnTurnEndEvents?.RemoveAllListeners();
        }

        /// <summary>
        /// Order matters: end hooks run, then ControlGameOver can stop before a new day starts,
        /// then the new turn starts, the cooldown begins and the snapshot is saved.
        /// </summary>
        public void EndTurnAndStartNew()
        {
            if (!_newTurnReady) return;

            EndTurn();
            if (ControlGameOver()) return;
            StartTurn();

            StartCoroutine(NewTurnCooldown());
            // If the run ended while the new turn started, no snapshot is saved; otherwise saving
            // still depends on DeckManager.CanSave.
            if (!GameActive) return;
            
            if (DeckManager.Instance.CanSave())
                GameManager.Instance.Save(GetData());
        }

        private IEnumerator NewTurnCooldown()
        {
            _newTurnReady = false;
            yield return new WaitForSeconds(2.5f);
            _newTurnReady = true;
        }

        /// <summary>
        /// Kills every tween, stores a null run so the next Load resets all subsystems through
        /// OnDataNull, and clears the static hooks.
        /// </summary>
        public void OnRestart()
        {
            DOTween.KillAll();
            GameManager.Instance.Save((RunData)null);
            ClearStatics();
        }

        /// <summary>
        /// Static because the events and GridMap.Pivot outlive any instance.
        /// </summary>
        public static void ClearStatics()
        {
            GridMap.Pivot = Vector3.zero;
            OnTurnEndEvents?.RemoveAllListeners();
            OnTurnStartEvents?.RemoveAllListeners();
            OnTurnEndPermanentEvents?.RemoveAllListeners();
            OnTurnStartPermanentEvents?.RemoveAllListeners();
        }

        /// <summary>
        /// Resets every subsystem for a new run; Load calls this when there is no saved run or when
        /// loading one throws.
        /// </summary>
        public void OnDataNull()
        {
            MapManager.Instance.OnDataNull();
            CityLevelManager.Instance.OnDataNull();
            ResourceManager.Instance.OnDataNull();
            AlertManager.Instance.OnDataNull();
            DeckManager.Instance.OnDataNull();
            HandManager.Instance.OnDataNull();
            CityEventsManager.Instance.OnDataNull();
            UpgradeManager.Instance.OnDataNull();
            MayorPerkManager.Instance.OnDataNull();
            DisasterHandlePanel.Instance.OnDataNull();
            GoalManager.Instance.OnDataNull();
        }

        /// <summary>
        /// Collects each subsystem's snapshot; unlockedSets is copied so later UnlockSet calls do
        /// not alter a snapshot already taken.
        /// </summary>
        public RunData GetData()
        {
            var mapData = MapManager.Instance.GetData();
            var resourceData = ResourceManager.Instance.GetData();
            var alertData = AlertManager.Instance.GetData();
            var levelData = CityLevelManager.Instance.GetData();
            var deckData = DeckManager.Instance.GetData();
            var handData = HandManager.Instance.GetData();
            var cityEventsData = CityEventsManager.Instance.GetData();
            var upgradesData = UpgradeManager.Instance.GetData();
            var mayorPerkData = MayorPerkManager.Instance.GetData();
            var disasterHandleData = DisasterHandlePanel.Instance.GetData();
            var goalData = GoalManager.Instance.GetData();
            return new RunData
            {
                modeId = gameMode.id,
                day = ActiveTurn,
                mapData = mapData,
                resourceData = resourceData,
                alertData = alertData,
                levelData = levelData,
                deckData = deckData,
                handData = handData,
                cityEventsData = cityEventsData,
                upgradesData = upgradesData,
                mayorPerkData = mayorPerkData,
                goalData = goalData,
                endGameSet = activeEndGameSet,
                unlockedSets = new List<Enums.CardSet>(_activeSets),
                additionalCardDrawCount = _additionalCardDrawCount,
                cardDrawCount = cardDrawCount,
                disasterHandleData = disasterHandleData,
                playedEndGameCard = PlayedEndGameCard,
                vote = _vote
            };
        }

        /// <summary>
        /// The mode is resolved first, its rules are pushed to every manager, and only then is
        /// saved state loaded or reset. The saved modeId must match a configured mode, because
        /// First throws otherwise, and a customizable mode is replaced by GameManager's custom
        /// mode.
        /// </summary>
        public void Load(RunData data)
        {
            var gameManager = GameManager.Instance;
            if (data != null)
            {
                gameMode = gameManager.gameModes.First(m => m.id == data.modeId);
                if (gameMode.customizable) gameMode = gameManager.customMode;
            } else if (gameMode == null) gameMode = gameManager.gameModes[0];
            
            var resourceManager = ResourceManager.Instance;
            var alertManager = AlertManager.Instance;
            var cityEventsManager = CityEventsManager.Instance;
            var mapManager = MapManager.Instance;
            var upgradeManager = UpgradeManager.Instance;
            var cityLevelManager = CityLevelManager.Instance;
            var goalManager = GoalManager.Instance;
            var deckManager = DeckManager.Instance;
            var mayorPerkManager = MayorPerkManager.Instance;

            // The rules are applied before loading so each manager restores its state under the
            // current mode's settings.
            _voteMultiplier = gameMode.voteMultiplier;

            cardDrawCount = gameMode.deckRules.cardDrawCount;
            DaysActive = gameMode.daysActive;
            _maxDayEnable = gameMode.maxDayActive;
            _maxDay = gameMode.maxDay;

            resourceManager.SetRule(gameMode.resourceRules);
            alertManager.SetRule(gameMode.alertRules);
            cityEventsManager.SetRule(gameMode.cityEventsRule);
            mapManager.SetRule(gameMode.mapRule);
            upgradeManager.SetRule(gameMode.upgradeRules);
            cityLevelManager.SetRule(gameMode.levelRules);
            goalManager.SetRule(gameMode.starQuestRules);
            mayorPerkManager.SetRule(gameMode.perkRule);
            deckManager.SetRule(gameMode.deckRules);

            PlayerUI.Instance.SetVariables();
            
            // Any exception while restoring falls back to OnDataNull and starts a new run, keeping
            // the mode rules set above.
            try
            {
                if (data == null)
                {
                    OnDataNull();
                    return;
                }

                mapManager.Load(data.mapData);
                cityLevelManager.Load(data.levelData);
                resourceManager.Load(data.resourceData);
                alertManager.Load(data.alertData);
                DeckManager.Instance.Load(data.deckData);
                HandManager.Instance.Load(data.handData);
                cityEventsManager.Load(data.cityEventsData);
                upgradeManager.Load(data.upgradesData);
                mayorPerkManager.Load(data.mayorPerkData);
                DisasterHandlePanel.Instance.Load(data.disasterHandleData);
                goalManager.Load(data.goalData);
                // The saved draw count overrides the mode value set above.
                cardDrawCount = data.cardDrawCount;
                _vote = data.vote;
                
                PlayedEndGameCard = data.playedEndGameCard;
                activeEndGameSet = data.endGameSet;
                _additionalCardDrawCount = data.additionalCardDrawCount;
                _activeSets = new List<Enums.CardSet>(data.unlockedSets);
                // Restored sets are replayed to QuestManager only; ISetUnlockEvent listeners are
                // not notified here.
                foreach (var set in _activeSets) QuestManager.Instance.OnSetUnlocked(set);

                // Set before StartPickController so the saved day's pick is offered again.
                ActiveTurn = data.day;
                
                StartPickController();
            }
            catch (Exception)
            {
                OnDataNull();
            }
        }

        /// <summary>
        /// The first matching condition ends the run. These are red alerts at or over the limit,
        /// any resource or score below -20 (exactly -20 survives), or reaching the day limit, which
        /// counts as a win. Returns true whenever GameOver was called.
        /// </summary>
        private bool ControlGameOver()
        {
            if (AlertManager.Instance.RedAlertCount >= AlertManager.Instance.RedAlertLimit)
            {
                GameOver();
            } else if (ResourceManager.Instance.Resources.GetAsList().Any(r => r < -20))
            {
                GameOver();
            } else if (ResourceManager.Instance.Scores.GetAsList().Any(r => r < -20))
            {
                GameOver();
            } else if (_maxDayEnable && ActiveTurn >= _maxDay)
            {
                GameOver(false);
            }
            else return false;
            
            return true;
        }

        public bool AnySetUnlocked()
        {
            return _activeSets.Any(s =>
                s is Enums.CardSet.E or Enums.CardSet.T or Enums.CardSet.I);
        }

        /// <summary>
        /// The third end-game card completes the run; later cards only raise the counter.
        /// </summary>
        public void OnEndGameCardPlayed()
        {
            PlayedEndGameCard++;
            
            if (PlayedEndGameCard != 3) return;
            
            for (var i = 0; i < 2; i++) AlertManager.Instance.GetRedAlertLimit();
            
            switch (activeEndGameSet)
            {
                case Enums.CardSet.E:
                    PlayerPrefs.SetInt("edu", 1);
                    SteamAchievementManager.Instance.Rocket();
                    break;
                case Enums.CardSet.I:
                    PlayerPrefs.SetInt("ind", 1);
                    SteamAchievementManager.Instance.Drill();
                    break;
                case Enums.CardSet.T:
                    SteamAchievementManager.Instance.GrandOpening();
                    break;
            }

            if (gameMode.id == 9) SteamAchievementManager.Instance.DemocraticTown();
            
            CameraControl.CameraController.Instance.ResetCamera();
            // The win panel opens as a coroutine after the camera is reset.
            StartCoroutine(winInfoPanel.Open());
        }
    }
}
