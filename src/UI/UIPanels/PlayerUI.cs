/*
 * Drives the city's main HUD: resources, quest scores, money, population, level, turn, deck and
 * discard counts, trouble meter, red alerts, quest stars and the hand's side buttons. SetVariables
 * must run once the managers exist; it shows or hides each panel group by the managers' feature
 * flags, places the trouble icons, subscribes this object to the managers' events and then calls
 * UpdateUI. Most events simply rewrite one label from the owning manager. Resource and score
 * changes instead go through _updateQueue: each entry is a coroutine that moves the displayed copy
 * (_resourcesUI or _scoresUI) toward the manager's value, plays a gain or loss clip, refreshes the
 * labels, flashes one label's colour and then waits a second. UpdateQueueHandler runs those
 * entries strictly one after another, using _activeQMember to know when one is still playing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Enums;
using GridSystem;
using Classes;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using Interfaces;
using Managers;
using Steamworks;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;

namespace UI.UIPanels
{
    /// <summary>
    /// The managers only call back after SetVariables has registered this object; nothing is
    /// subscribed in Awake.
    /// </summary>
    public class PlayerUI : MonoBehaviour,
        IRedAlertEvent,
        IMoneyChangedEvent,
        IResourcesChangedEvent,
        IPopulationChangedEvent,
        ILevelUpEvent,
        IDeckChangedEvent,
        IDiscardPileChangedEvent,
        IQuestScoreChangedEvent,
        ITroubleMeterEvent,
        IGameOverEvent,
        IDrawCountChanged,
        IOfficerChangedEvent,
        ISetUnlockEvent,
        IStarQuestEvent,
        ICardPlayEvent,
        IMapEnlargeEvent,
        IHandChangedEvent
    {
        [SerializeField] private TMP_Text townName;
        /// <summary>
        /// lb and rb are the hand's side buttons, placed and shown by OnHandChanged.
        /// </summary>
        [SerializeField] private GameObject lb;
        [SerializeField] private GameObject rb;
        [SerializeField] private Image modeImage;

        /// <summary>
        /// Each clip array is indexed [0] for a gain and [1] for a loss by OnResourcesChanged and
        /// OnQuestScoreChanged, so each needs at least two entries.
        /// </summary>
        [SerializeField] private AudioClip[] ele;
        [SerializeField] private AudioClip[] water;
        [SerializeField] private AudioClip[] safety;
        [SerializeField] private AudioClip[] env;
        [SerializeField] private AudioClip[] edu;

        /// <summary>
        /// A changed label starts in gainColor or loseColor and ColorHandler fades it to white.
        /// </summary>
        [SerializeField] private Color gainColor = Color.green;
        [SerializeField] private Color loseColor = Color.red;
        /// <summary>
        /// Passed to PlayClip only for resource and score sounds; the red alert clip is played
        /// without it.
        /// </summary>
        [SerializeField, Range(0, 2)] private float volumeMultiplier = 1f;
        [SerializeField] private AudioClip redAlert;
        [SerializeField] private Button nextDayButton;
        [SerializeField] private TMP_Text mapEnlargeCount;

        /// <summary>
        /// One image per possible alert slot; UpdateRedAlerts expects child 0 to be the permanent
        /// marker and child 1 the spinning core.
        /// </summary>
        public Image[] redAlerts;
        /// <summary>
        /// Filled image whose fillAmount is TroubleMeter divided by MeterLenght.
        /// </summary>
        [SerializeField] private Image troubleMeter;
        [SerializeField] private GameObject nextTroubleIcon;
        [SerializeField] private GameObject troubleIndicator;
        /// <summary>
        /// One separator per meter step; SetVariables shows only the first MeterLenght of them.
        /// </summary>
        [SerializeField] private GameObject[] troubleMeterSeparators;
        /// <summary>
        /// Hidden by OnGameOver.
        /// </summary>
        [SerializeField] private GameObject[] gameOverHideObjects;

        [SerializeField] private GameObject questScoresPanel;
        [SerializeField] private GameObject eduScores;
        [SerializeField] private GameObject indScores;
        [SerializeField] private GameObject tourScores;

        [SerializeField] private GameObject resourceAndAlertPanel;
        /// <summary>
        /// Each array below is a group switched on or off as a whole in SetVariables by the
        /// matching manager's flag.
        /// </summary>
        [SerializeField] private GameObject[] moneyPanels;
        [SerializeField] private GameObject[] resourcePanels;
        [SerializeField] private GameObject[] alertPanels;
        [SerializeField] private GameObject[] troubleMeterPanels;
        [SerializeField] private GameObject[] levelPanels;
        [SerializeField] private GameObject[] daysPanels;
        [SerializeField] private GameObject[] enlargePanels;
        [SerializeField] private GameObject[] deckPanels;

        [SerializeField] private TMP_Text eleText;
        [SerializeField] private TMP_Text waterText;
        [SerializeField] private TMP_Text safetyText;
        [SerializeField] private TMP_Text envText;
        [SerializeField] private TMP_Text eduText;
        [SerializeField] private TMP_Text indText;
        [SerializeField] private TMP_Text tourText;
        [SerializeField] private TMP_Text turnText;
        [SerializeField] private TMP_Text moneyText;
        [SerializeField] private TMP_Text populationText;
        [SerializeField] private TMP_Text levelText;
        [SerializeField] private TMP_Text deckInfo;
        [SerializeField] private TMP_Text officerText;
        [SerializeField] private TMP_Text drawCardCountInfo;
        [SerializeField] private TMP_Text discardInfo;
        [SerializeField] private TMP_Text voteCounter;
        [SerializeField] private Image eleImage;
        [SerializeField] private Image waterImage;
        [SerializeField] private Image envImage;
        [SerializeField] private Image safetyImage;
        [SerializeField] private Image indImage;
        [SerializeField] private Image tourImage;
        [SerializeField] private Image eduImage;
        
        /// <summary>
        /// Displayed copies of the manager values; they can lag behind the managers while queued
        /// animations are still playing, and UpdateUI snaps them back.
        /// </summary>
        private CityResources _resourcesUI = new CityResources(0, 0, 0, 0);
        private QuestScores _scoresUI = new QuestScores(0, 0, 0, 0);
        /// <summary>
        /// Checked before a new UpdateQueueHandler is started and set to null when a handler's loop
        /// ends.
        /// </summary>
        private Coroutine _resUpdater;
        /// <summary>
        /// The queue entry currently running; while it is non-null, a handler waits instead of
        /// starting the next entry.
        /// </summary>
        private Coroutine _activeQMember;
        /// <summary>
        /// Pending resource and score animations, played in the order they were enqueued.
        /// </summary>
        private readonly Queue<IEnumerator> _updateQueue = new Queue<IEnumerator>();


        [SerializeField] private GameObject starsParent;
        public Image[] stars;
        [SerializeField] private Color starColorInactive = new Color(1, 1, 1, 1);
        [SerializeField] private Color starColorActive = Color.yellow;
        [SerializeField] private Color starColorDone = new Color(0, 1, 0, 1f);
        /// <summary>
        /// Moved under whichever star is active so its particles follow that star.
        /// </summary>
        [SerializeField] private GameObject starParticleParent;
        private bool _activeStarPunchReady = true;
        private bool _doneStarPunchReady = true;
        private RectTransform _rbRect;
        private RectTransform _lbRect;


        /// <summary>
        /// The first PlayerUI to wake becomes Instance; later ones leave it unchanged but stay
        /// alive.
        /// </summary>
        public static PlayerUI Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            // GetString returns an empty string for a missing key, so a first run seeds the town
            // name from the Steam persona name; if the Steam call throws, the key stays empty and
            // so does the label.
            if (PlayerPrefs.GetString("townName") == string.Empty)
            {
                try
                {
                    PlayerPrefs.SetString("townName", SteamFriends.GetPersonaName() + "'s Town");
                }
                catch
                {
                    // ignored
                }
            }

            townName.text = PlayerPrefs.GetString("townName");
            // Cached so OnHandChanged can tween the buttons' anchored positions.
            _lbRect = lb.GetComponent<RectTransform>();
            _rbRect = rb.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Reads each manager's Instance directly, so it must run after every manager has been
        /// created.
        /// </summary>
        public void SetVariables()
        {
            modeImage.sprite = RunManager.gameMode.image;


            var reManager = ResourceManager.Instance;
            var alManager = AlertManager.Instance;
            var ruManager = RunManager.Instance;
            var ceManager = CityEventsManager.Instance;
            var levelManager = CityLevelManager.Instance;


            // Start the displayed copies at the managers' current values, so the first queued
            // change animates from the right baseline.
            _resourcesUI = reManager.Resources;
            _scoresUI = reManager.Scores;

            var moneyActive = reManager.MoneyActive;
            foreach (var go in moneyPanels)
            {
                go.SetActive(moneyActive);
            }

            var alertActive = alManager.RedAlertsActive;
            foreach (var go in alertPanels)
            {
                go.SetActive(alertActive);
            }

            var resourceActive = reManager.ResourceActive;
            foreach (var go in resourcePanels)
            {
                go.SetActive(resourceActive);
            }

            var troubleActive = ceManager.TroubleMeterActive;
            foreach (var go in troubleMeterPanels)
            {
                go.SetActive(troubleActive);
            }

            var levelActive = levelManager.LevelActive;
            foreach (var go in levelPanels)
            {
                go.SetActive(levelActive);
            }

            var daysActive = ruManager.DaysActive;
            foreach (var go in daysPanels)
            {
                go.SetActive(daysActive);
            }

            // The remaining-tile counter only makes sense for the EmptyTile enlarge type; the same
            // flag decides below whether map-enlarge and card-play events are subscribed.
            var enlargeActive = MapManager.Instance.MapEnlargeActive && 
                                MapManager.Instance.EnlargeType == Enums.ModeSystem.MapEnlargeType.EmptyTile;
            foreach (var go in enlargePanels)
            {
                go.SetActive(enlargeActive);
            }

            var deckActive = DeckManager.Instance.DeckActive;
            foreach (var go in deckPanels)
            {
                go.SetActive(deckActive);
            }

            // The shared panel stays visible while either alerts or resources are in use.
            resourceAndAlertPanel.SetActive(alertActive || resourceActive);

            // i counts separators from the start of the meter, which is used to find the separator
            // for the trouble day and the last visible one.
            var meterLength = ceManager.MeterLenght;
            var i = 0;

            var troublesActive = ceManager.MeterTroublesActive;
            troubleIndicator.SetActive(troublesActive);
            foreach (var go in troubleMeterSeparators)
            {
                // The icons go under separator i where i equals meterLength − TroubleDay − 1; for
                // example meterLength 5 and TroubleDay 2 pick separator 2, with the indicator 40
                // units to its left and the next-trouble icon 65 to its right.
                if (troublesActive && ceManager.TroubleDay + 1 == meterLength - i)
                {
                    troubleIndicator.transform.SetParent(go.transform);
                    troubleIndicator.GetComponent<RectTransform>().anchoredPosition = Vector2.left * 40;

                    nextTroubleIcon.transform.SetParent(go.transform);
                    nextTroubleIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.right * 65;
                }

                // The last visible separator stays active but becomes fully transparent.
                if (i == meterLength - 1)
                {
                    go.GetComponent<Image>().color = new Color(0, 0, 0, 0);
                }

                // Separators at or beyond the meter length are hidden.
                go.SetActive(i < meterLength);
                i++;
            }


            AlertManager.Instance.AddRedAlertListener(this);
            ruManager.AddGameOverListener(this);
            ruManager.AddDrawCountListener(this);
            ruManager.AddSetUnlockListener(this);
            ResourceManager.Instance.AddMoneyChangedListener(this);
            ResourceManager.Instance.AddResourceChangedListener(this);
            ResourceManager.Instance.AddPopulationChangedListener(this);
            ResourceManager.Instance.AddScoreChangedListener(this);
            ResourceManager.Instance.AddOfficerChangedListener(this);
            CityLevelManager.Instance.AddLevelUpEventListener(this);
            CityEventsManager.Instance.AddTroubleMeterListener(this);
            HandManager.Instance.AddHandChangedListener(this);
            GoalManager.Instance.AddGoalListener(this);

            // Static event on RunManager; it refreshes the turn label at the start of each turn.
            RunManager
                .OnTurnStartPermanentEvents
                .AddListener(UpdateTurn);

            DeckManager.Instance.AddDeckChangedListener(this);
            DeckManager.Instance.AddDiscardPileChangedListener(this);
            // Only subscribed when the counter panel is shown, so the counter isn't refreshed
            // otherwise.
            if (enlargeActive)
            {
                MapManager.Instance.AddMapEnlargeEvent(this);
                HandManager.Instance.AddCardPlayListener(this);
            }

            if (RunManager.Instance.AnySetUnlocked())
            {
                questScoresPanel.SetActive(true);
            }

            // Fill every label from the managers now, rather than waiting for the first events.
            UpdateUI();
        }

        /// <summary>
        /// Shows the displayed copies, not the managers' values, so labels move one queued step at
        /// a time; the shake state is recomputed for each value on every call.
        /// </summary>
        private void UpdateRes()
        {
            eleText.text = _resourcesUI.electricity.ToString();
            waterText.text = _resourcesUI.water.ToString();
            safetyText.text = _resourcesUI.safety.ToString();
            envText.text = _resourcesUI.environment.ToString();

            eduText.text = _scoresUI.education.ToString();
            indText.text = _scoresUI.industry.ToString();
            tourText.text = _scoresUI.tourism.ToString();

            ShakeHandler(eleImage, eleText, _resourcesUI.electricity);
            ShakeHandler(waterImage, waterText, _resourcesUI.water);
            ShakeHandler(safetyImage, safetyText, _resourcesUI.safety);
            ShakeHandler(envImage, envText, _resourcesUI.environment);

            ShakeHandler(eduImage, eduText, _scoresUI.education);
            ShakeHandler(indImage, indText, _scoresUI.industry);
            ShakeHandler(tourImage, tourText, _scoresUI.tourism);
        }

        /// <summary>
        /// Each call first kills all tweens and resets colour and scale, so its effect depends only
        /// on the current value. Values from −11 to −15 give a slow looping yoyo shake; values
        /// below −15 give a fast shake with pulsing text, a growing icon and a red tint; −10 and
        /// above stay at rest. For example −12 takes the first case, −16 the second and −10
        /// neither.
        /// </summary>
        private static void ShakeHandler(Image img, TMP_Text text, int value)
        {
            var imgTransform = img.transform;
            var textTransform = text.transform;

            img.DOKill();
            imgTransform.DOKill();
            textTransform.DOKill();

            img.color = Color.white;
            imgTransform.localScale = new Vector3(.4f, .4f, .4f);
            textTransform.localScale = Vector3.one;
            textTransform.rotation = quaternion.identity;
            switch (value)
            {
                case < -10 and >= -15:
                    textTransform.DOShakeRotation(1f, 30f, 4, 90f).SetLoops(-1, LoopType.Yoyo);
                    break;
                case < -15:
                    textTransform.DOShakeRotation(.4f, 20f, 10, 90f).SetLoops(-1);
                    textTransform.DOScale(1.1f, .6f).SetLoops(-1, LoopType.Yoyo);
                    imgTransform.DOScale(Vector3.one * .45f, 1.5f).SetLoops(-1, LoopType.Yoyo);
                    img.DOColor(Color.red, 1.5f).SetLoops(-1, LoopType.Yoyo);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Shows population against the next level's target, using activeLevel as the index into
        /// Levels; once activeLevel reaches Levels.Count only the population is shown. With
        /// population 40, Levels [50, 120] and activeLevel 0 the text is "40/50"; with activeLevel
        /// 2 it is "40".
        /// </summary>
        private void UpdatePopulation()
        {
            var levelManager = CityLevelManager.Instance;

            var nextPopTarget = levelManager.activeLevel >= levelManager.Levels.Count
                ? ""
                : "/" + CityLevelManager.Instance.Levels[CityLevelManager.Instance.activeLevel];
            populationText.text = ResourceManager.Instance.Population + nextPopTarget;
        }

        private void UpdateTurn()
        {
            turnText.text = RunManager.Instance.ActiveTurn.ToString();
        }

        /// <summary>
        /// Goal level n lights star n−1 as active, animates star n−2 as just completed, and sets
        /// the others straight away: green below the active star, the inactive colour above it. For
        /// example level 3 makes star 2 active, punches star 1 green, sets star 0 green and leaves
        /// stars 3 and 4 inactive. A level above 5, or no active goal, hides the whole row.
        /// </summary>
        private void UpdateStars()
        {
            var qLevel = GoalManager.Instance.CurrentLevel;
            if (qLevel > 5 || GoalManager.Instance.ActiveGoal == null)
            {
                starsParent.gameObject.SetActive(false);
                return;
            }

            starsParent.gameObject.SetActive(true);


            // Assumes stars holds at least five images.
            for (var i = 0; i < 5; i++)
            {
                if (qLevel == i + 1)
                {
                    // worldPositionStays is false, so the particles take up the star's local space
                    // and can be centred on it.
                    starParticleParent.transform.SetParent(stars[i].transform, false);
                    starParticleParent.transform.localPosition = Vector3.zero;
                    stars[i].DOColor(starColorActive, 1f);


                    // _activeStarPunchReady and _doneStarPunchReady stop the spin and punch from
                    // restarting while an earlier punch is still running. Only the colour tweens
                    // run every time.
                    if (!_activeStarPunchReady) continue;
                    _activeStarPunchReady = false;
                    stars[i].transform.DOLocalRotate(
                            new Vector3(360f, 360f, 360f),
                            .75f,
                            RotateMode.FastBeyond360)
                        .SetRelative()
                        .SetEase(Ease.OutBounce);
                    stars[i].transform.DOPunchScale(Vector3.one, 3f)
                        .SetEase(Ease.OutBounce)
                        .OnComplete(() => _activeStarPunchReady = true);
                }
                else if (i + 2 == qLevel && qLevel != 1)
                {
                    // The star just before the active one fades to the done colour and gets a
                    // larger, shorter punch than the active star.
                    stars[i].DOColor(starColorDone, .5f);
                    if (!_doneStarPunchReady) continue;
                    _doneStarPunchReady = false;
                    stars[i].transform.DOPunchScale(Vector3.one * 1.2f, 1f)
                        .SetEase(Ease.OutBounce)
                        .OnComplete(() => _doneStarPunchReady = true);
                }
                else
                {
                    // Every other star is recoloured without a tween.
                    stars[i].color = qLevel > i ? starColorDone : starColorInactive;
                }
            }
        }

        /// <summary>
        /// The next-trouble icon is shown when TroubleMeter is one below TroubleDay, unless a
        /// trouble has already triggered this session. For example TroubleDay 4 with meter 3 shows
        /// the icon, and with MeterLenght 5 the fill is 0.6.
        /// </summary>
        private void UpdateTroubleMeter()
        {
            var cityEventsManager = CityEventsManager.Instance;
            var trouble = cityEventsManager.TroubleMeter;
            var troubleActive = cityEventsManager.MeterTroublesActive;
            var troubleDay = cityEventsManager.TroubleDay;
            var troubleLength = cityEventsManager.MeterLenght;
            var willTroubleCome = trouble == troubleDay - 1;
            if (cityEventsManager.sessionTroubleTriggered)
            {
                willTroubleCome = false;
            }

            // With meter troubles off, the icon's visibility is left as it was.
            if (troubleActive)
            {
                nextTroubleIcon.SetActive(willTroubleCome);
            }

            // The cast keeps the division in floating point; integer division would leave the fill
            // at 0 until the meter was full.
            troubleMeter.fillAmount = (float) trouble / troubleLength;
        }

        private void UpdateRedAlerts()
        {
            // Each call kills the meters' tweens and resets them to a scale of 0.4; when every alert
            // is lit, all active meters then loop a pulse and spin their core afresh.
            var allLit = AlertManager.Instance.RedAlerts.All(a => a.Lit);
            // Slots at or beyond RedAlertLimit are hidden. Slots below PermanentRedAlertCount show
            // the permanent marker, and slots below RedAlertCount are white rather than grey. With
            // limit 3, count 2 and permanent 1: slot 0 is white and marked, slot 1 is white, slot
            // 2 is grey and slots 3 onward are hidden.
            for (var i = 0; i < redAlerts.Length; i++)
            {
                var meter = redAlerts[i];
                var meterTranform = meter.transform;
                // Child 1 is the core, so each meter must have at least two children.
                var core = meterTranform.GetChild(1).gameObject;
                if (AlertManager.Instance.RedAlertLimit <= i)
                {
                    meter.gameObject.SetActive(false);
                    continue;
                }

                meter.gameObject.SetActive(true);
                meter.transform
                        .GetChild(0)
                        .gameObject
                        .SetActive(AlertManager.Instance.PermanentRedAlertCount > i);
                meter.color = AlertManager.Instance.RedAlertCount > i ? Color.white : Color.gray;

                // Old looping tweens must die before the reset, or they would keep overwriting the
                // scale and rotation set next.
                meterTranform.DOKill();
                core.transform.DOKill();

                meterTranform.localScale = Vector3.one * .4f;
                meterTranform.rotation = Quaternion.identity;
                core.transform.rotation = Quaternion.identity;
                core.transform.localScale = Vector3.one;
                core.SetActive(false);

                if (allLit)
                {
                    meterTranform
                        .DOScale(.46f, .3f)
                        .SetLoops(-1, LoopType.Yoyo);
                    core.SetActive(true);
                    core.transform
                        .DORotate(new Vector3(0, 360, 0), 0.3f, RotateMode.FastBeyond360)
                        .SetLoops(-1);
                    core.transform
                        .DOScaleZ(2, .3f)
                        .SetEase(Ease.InOutQuad)
                        .SetLoops(-1);
                    continue;
                }
            }
        }

        /// <summary>
        /// Both the manager's value and the displayed copy are multiplied by the selector res.
        /// Their Totals pick the loss clip and colour only when the new total is lower, so an equal
        /// total counts as a gain. The displayed copy then moves by res times the difference.
        /// currentRes was read when the entry was enqueued, not when it runs. The final one-second
        /// wait is what spaces queued entries apart.
        /// </summary>
        private IEnumerator UpdateResParticle(CityResources res, CityResources currentRes, AudioClip gain,
            AudioClip lost)
        {
            var resourceAfter = currentRes * res;
            var resourceBefore = _resourcesUI * res;
            var audioClip = gain;
            var positive = true;
            if (resourceAfter.Total < resourceBefore.Total)
            {
                audioClip = lost;
                positive = false;
            }

            _resourcesUI += res * (resourceAfter - resourceBefore);

            SoundManager.Instance.PlayClip(audioClip, volumeMultiplier);

            UpdateRes();
            ColorEffect(res, positive);
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Same steps as the CityResources overload, applied to _scoresUI.
        /// </summary>
        private IEnumerator UpdateResParticle(QuestScores res, QuestScores currentRes, AudioClip gain, AudioClip lost)
        {
            var resourceAfter = currentRes * res;
            var resourceBefore = _scoresUI * res;
            var audioClip = gain;
            var positive = true;
            if (resourceAfter.Total < resourceBefore.Total)
            {
                audioClip = lost;
                positive = false;
            }

            _scoresUI += res * (resourceAfter - resourceBefore);

            SoundManager.Instance.PlayClip(audioClip, volumeMultiplier);

            UpdateRes();
            ColorEffect(res, positive);
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Picks the first label whose component in res is above zero, checking water, electricity,
        /// safety and environment in that order.
        /// </summary>
        private void ColorEffect(CityResources res, bool gain)
        {
            TMP_Text resText = null;
            if (res.water > 0)
            {
                resText = waterText;
            }
            else if (res.electricity > 0)
            {
                resText = eleText;
            }
            else if (res.safety > 0)
            {
                resText = safetyText;
            }
            else if (res.environment > 0)
            {
                resText = envText;
            }

            var effectColor = gain ? gainColor : loseColor;
            // Started without being awaited, so the fade overlaps the caller's one-second wait.
            StartCoroutine(ColorHandler(resText, effectColor));
        }

        /// <summary>
        /// Same as the resource version, checking education, industry and tourism in that order.
        /// </summary>
        private void ColorEffect(QuestScores score, bool gain)
        {
            TMP_Text resText = null;

            if (score.education > 0)
            {
                resText = eduText;
            }
            else if (score.industry > 0)
            {
                resText = indText;
            }
            else if (score.tourism > 0)
            {
                resText = tourText;
            }

            var effectColor = gain ? gainColor : loseColor;
            StartCoroutine(ColorHandler(resText, effectColor));
        }

        /// <summary>
        /// Moves one twelfth of the way from color to white every twelfth of a second. After 11
        /// steps i is about 0.917, so the twelfth step passes 0.95 and ends the loop, giving about
        /// one second in all before the text is set to pure white.
        /// </summary>
        private static IEnumerator ColorHandler(TMP_Text text, Color color)
        {
            var i = 0f;
            while (true)
            {
                i += .08333333f;
                text.color = Color.Lerp(color, Color.white, i);
                if (i > .95f)
                {
                    break;
                }

                yield return new WaitForSeconds(.08333333f);
            }

            text.color = Color.white;
            yield return new WaitForSeconds(.08333333f);
        }

        /// <summary>
        /// Entries run one at a time. The queue is checked again after waiting because it may have
        /// emptied while an earlier entry finished. Yielding the started coroutine suspends the
        /// handler until that entry completes.
        /// </summary>
        private IEnumerator UpdateQueueHandler()
        {
            while (_updateQueue.Count > 0)
            {
                while (_activeQMember != null)
                {
                    yield return null;
                }

                if (_updateQueue.Count < 1)
                {
                    yield break;
                }

                _activeQMember = StartCoroutine(_updateQueue.Dequeue());
                yield return _activeQMember;
                _activeQMember = null;
            }

            _resUpdater = null;
        }

        /// <summary>
        /// Resets the displayed copies to the managers' values, so any entries still queued
        /// afterwards compute their change from the reset values. It then refreshes every label and
        /// panel once.
        /// </summary>
        public void UpdateUI()
        {
            _resourcesUI = ResourceManager.Instance.Resources;
            _scoresUI = ResourceManager.Instance.Scores;

            voteCounter.text = RunManager.Instance.Vote.ToString();
            UpdateRes();
            UpdatePopulation();
            UpdateTurn();
            UpdateRedAlerts();
            OnOfficerChanged(0);
            OnMoneyChanged();
            OnLevelUp();
            UpdateStars();
            UpdateEnlargeCount();
            OnDrawCountChanged();
            OnDeckChanged();

            // Only ever shows the quest score panel; nothing here hides it again.
            if (RunManager.Instance.ActiveSets.Any(s => s == CardSet.E))
            {
                questScoresPanel.SetActive(true);
            }

            OnPileChanged();
            // The argument is not read; OnSetUnlocked checks RunManager's active sets itself.
            OnSetUnlocked(CardSet.B);
        }

        public void OnRedAlert(bool gained)
        {
            UpdateRedAlerts();

            // The sound plays only when an alert is gained; losing one only redraws the meters.
            if (gained)
            {
                SoundManager.Instance.PlayClip(redAlert);
            }
        }

        public void OnMoneyChanged()
        {
            var resManager = ResourceManager.Instance;
            // Produces text such as "12/20"; while BonusMoneyCounter holds entries, the maximum is
            // wrapped in an unclosed TMP colour tag, as in "12/<color=green>20", which tints
            // everything after the slash.
            moneyText.text =
                resManager.Money +
                "/" +
                (resManager.BonusMoneyCounter.Count > 0 ? "<color=green>" : "") +
                resManager.MaxMoney;
        }

        /// <summary>
        /// resources holds the change; each non-zero component enqueues one animation, in the fixed
        /// order water, electricity, safety, environment, each using its own gain and loss clips. A
        /// handler is then started to drain the queue.
        /// </summary>
        public void OnResourcesChanged(CityResources resources)
        {
            var currentResources = ResourceManager.Instance.Resources;

            if (resources.water != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(CityResources.Water, currentResources,
                    water[0], water[1]));
            }

            if (resources.electricity != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(CityResources.Electricity, currentResources,
                    ele[0], ele[1]));
            }

            if (resources.safety != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(CityResources.Safety, currentResources,
                    safety[0], safety[1]));
            }

            if (resources.environment != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(CityResources.Environment, currentResources,
                    env[0], env[1]));
            }

            if (_resUpdater == null)
            {
                StartCoroutine(UpdateQueueHandler());
            }
        }

        /// <summary>
        /// Same queuing as OnResourcesChanged, in the order education, industry, tourism.
        /// </summary>
        public void OnQuestScoreChanged(QuestScores scores)
        {
            var currentScores = ResourceManager.Instance.Scores;

            if (scores.education != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(QuestScores.Education, currentScores, edu[0],
                    edu[1]));
            }

            if (scores.industry != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(QuestScores.Industry, currentScores, edu[0],
                    edu[1]));
            }

            if (scores.tourism != 0)
            {
                _updateQueue.Enqueue(UpdateResParticle(QuestScores.Tourism, currentScores, edu[0],
                    edu[1]));
            }


            if (_resUpdater == null)
            {
                StartCoroutine(UpdateQueueHandler());
            }
        }

        public void OnPopulationChanged(int pop)
        {
            UpdatePopulation();
        }

        /// <summary>
        /// The population label is redrawn too, because its target depends on activeLevel.
        /// </summary>
        public void OnLevelUp()
        {
            levelText.text = "Lv. " + CityLevelManager.Instance.activeLevel;
            UpdatePopulation();
        }

        public void OnDeckChanged()
        {
            var currentCount = DeckManager.Instance.CardCountInDeck;
            deckInfo.text = currentCount.ToString() ?? "";
        }

        public void OnPileChanged()
        {
            var currentCount = DeckManager.Instance.CardCountInPile;

            discardInfo.text = currentCount.ToString() ?? "";
        }

        /// <summary>
        /// reset is not read; the meter is always recomputed from CityEventsManager.
        /// </summary>
        public void OnTroubleMeterEvent(bool reset)
        {
            UpdateTroubleMeter();
        }

        /// <summary>
        /// Disabling the next-day button stops further turns from this panel.
        /// </summary>
        public void OnGameOver()
        {
            nextDayButton.interactable = false;
            foreach (var hideObject in gameOverHideObjects)
            {
                hideObject.SetActive(false);
            }
        }

        public void OnDrawCountChanged()
        {
            drawCardCountInfo.text = RunManager.Instance.CardDrawCount.ToString();
        }

        public void OnOfficerChanged(int value)
        {
            officerText.text = ResourceManager.Instance.Officer.ToString();
        }

        /// <summary>
        /// The argument is not read. Each set panel is shown while its set is active, and none is
        /// hidden here.
        /// </summary>
        public void OnSetUnlocked(CardSet set)
        {
            var sets = RunManager.Instance.ActiveSets;
            if (sets.Any(s => s == CardSet.E)) eduScores.SetActive(true);
            if (sets.Any(s => s == CardSet.I)) indScores.SetActive(true);
            if (sets.Any(s => s == CardSet.T)) tourScores.SetActive(true);
        }

        /// <summary>
        /// Refreshes only the vote counter, from RunManager.Vote.
        /// </summary>
        public void IncreaseValue()
        {
            voteCounter.text = RunManager.Instance.Vote.ToString();
        }

        /// <summary>
        /// Called through the GoalManager listener registered in SetVariables.
        /// </summary>
        public void OnGoalDone()
        {
            UpdateStars();
        }

        /// <summary>
        /// Only subscribed when the EmptyTile enlarge counter is shown, since playing a card can
        /// change the remaining tile count.
        /// </summary>
        public void OnCardPlay(Card card)
        {
            UpdateEnlargeCount();
        }
        
        private void UpdateEnlargeCount()
        {
            // The manager returns the text ready-made, and it is shown as given.
            mapEnlargeCount.text = MapManager.Instance.GetRemainingEmptyTileForEnlarge();
        }

        public void OnMapEnlarge(Vector2Int newSize)
        {
            UpdateEnlargeCount();
        }

        /// <summary>
        /// Side buttons appear only for two or more cards and sit symmetrically at ±(count × 62 +
        /// 15) on the x axis; for example 4 cards place them at ±263 with y 16, over 0.5 s. Earlier
        /// position tweens are killed so quick hand changes don't fight each other. With one card
        /// or none, the buttons are hidden where they are.
        /// </summary>
        public void OnHandChanged()
        {
            var activeHand = HandManager.Instance.Hand;
            var showSideButtons = activeHand.Count > 1;
            if (showSideButtons)
            {
                _rbRect.DOKill();
                _lbRect.DOKill();
                _rbRect.DOAnchorPos(new Vector2(activeHand.Count * 62 + 15, 16), 0.5f);
                _lbRect.DOAnchorPos(new Vector2(-(activeHand.Count * 62 + 15), 16), 0.5f);
            }

            lb.gameObject.SetActive(showSideButtons);
            rb.gameObject.SetActive(showSideButtons);
        }
    }
}
