/*
 * Runs an in-game text console that opens a panel, reads typed commands and passes them to the
 * game's manager singletons for cheats, testing and settings. Enter, Up and Down come from a
 * PlayerControls action map that is enabled only while the console is open. Enter lowercases the
 * line, hands it to CompileCode, echoes the original text green or red by the result and files it
 * in a newest-last history that Up and Down walk. Every command except str__ runs only after
 * _active is set, either by str__ or automatically in the editor. Exceptions logged anywhere in
 * Unity are echoed into the same output.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using Enums;
using Events;
using Managers;
using ScriptableObjects.CardInfos;
using CameraControl;
using GridSystem;
using GridSystem.GridStates;
using GridSystem.Structures;
using Steamworks.NET;
using TMPro;
using UI.UIPanels;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using UnityEngine.InputSystem;
namespace UI
{
    public class DeveloperConsole : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; a later instance leaves it pointing at the first one.
        /// </summary>
        public static DeveloperConsole Instance { get; private set; }

        /// <summary>
        /// Root object shown by OpenConsole and hidden by CloseConsole.
        /// </summary>
        [SerializeField] private GameObject panel;

        /// <summary>
        /// Output area: echoed commands, listings and exceptions are all appended here, never
        /// replaced.
        /// </summary>
        [SerializeField] private TMP_Text history;

        /// <summary>
        /// Source of command text; it is refocused after each Enter and history step so typing can
        /// go on without clicking.
        /// </summary>
        [SerializeField] private TMP_InputField inputField;
        /// <summary>
        /// Submitted commands, newest last; a resubmitted command is moved to the end instead of
        /// being stored twice.
        /// </summary>
        private readonly List<string> _history = new List<string>();

        /// <summary>
        /// Whether the panel is open, readable by other code; separate from _active, which gates
        /// the commands.
        /// </summary>
        public bool Active { get; private set; }
        private PlayerControls _playerControls;
        /// <summary>
        /// How many steps back through _history the input shows: 0 is a blank line, 1 the newest
        /// entry, _history.Count the oldest.
        /// </summary>
        private int _historyIndex = 0;
        /// <summary>
        /// Unlocks every command except str__; CompileCode returns false for anything else until
        /// this is true.
        /// </summary>
        private bool _active;

        
        void Awake()
        {
            if (Instance == null)
                Instance = this;
            
            // The action map is created here but stays disabled until OpenConsole, so these three
            // handlers fire only while the console is open.
            _playerControls = new PlayerControls();
            _playerControls.DevConsole.Enter.started += _ => EnterKey();
            _playerControls.DevConsole.Up.started += _ => SelectFromHistory(true);
            _playerControls.DevConsole.Down.started += _ => SelectFromHistory(false);
            // In the editor commands work at once; in a build they wait for str__.
            if (Application.isEditor)
                _active = true;
        }
        
        private void OnEnable()
        {
            // Subscribed while enabled and removed in OnDisable, so the static log event does not
            // keep calling into a disabled or destroyed console.
            Application.logMessageReceived += LogCallback;
        }

        void LogCallback(string condition, string stackTrace, LogType type)
        {
            // Errors, warnings and plain logs are ignored; only exceptions are echoed.
            if (type != LogType.Exception)
                return;
            // Message and stack trace are fenced by -- markers and colored yellow; the closing
            // marker follows the trace with no line break.
            AddTextToConsole(StringMethods.SetColorToText("--" + "\n" + condition + "\n" + stackTrace + "--" , Color.yellow));
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= LogCallback;
        }

        public void OpenConsole()
        {
            Active = true;
            panel.SetActive(true);
            inputField.ActivateInputField();
            _playerControls.Enable();
            // Resetting the index makes the first Up show the most recent command instead of
            // resuming where the last session stopped.
            _historyIndex = 0;
        }

        public void CloseConsole()
        {
            panel.SetActive(false);
            Active = false;
            // Disabling the action map stops Enter and the arrows from running commands while the
            // panel is hidden; the typed text is kept.
            _playerControls.Disable();
        }

        /// <summary>
        /// Moves _historyIndex one step and shows that entry, counting back from the end of
        /// _history. With history a, b, c and index 0: Up gives 1 and shows c, Up gives 2 and b, Up
        /// gives 3 and a; one more Up would make 4, is clamped back to 3 and returns with a still
        /// shown. Down from 1 gives 0 and clears the input; Down at 0 is clamped and changes
        /// nothing.
        /// </summary>
        void SelectFromHistory(bool up)
        {
            // With an empty history both keys do nothing.
            if (_history.Count < 1)
                return;

            if (up)
            {
                _historyIndex++;
                if (_historyIndex > _history.Count)
                {
                    _historyIndex = _history.Count;
                    return;
                }
            }
            else
            {
                _historyIndex--;
                if (_historyIndex < 0)
                {
                    _historyIndex = 0;
                    return;
                }
            }

            // Index 0 stands for the blank line below the newest entry.
            if (_historyIndex == 0)
            {
                inputField.text = string.Empty;
                return;
            }
            
            // Count - index maps index 1 to the last element and index Count to the first.
            inputField.text = _history[_history.Count - _historyIndex];
            inputField.ActivateInputField();
            // false moves the caret without selecting, so the recalled text can be edited or
            // extended.
            inputField.MoveTextEnd(false);
        }

        /// <summary>
        /// Runs the typed line and records it. Only a lowercased copy goes to CompileCode, so
        /// commands match in any case, while the echo and the history keep the text as typed.
        /// </summary>
        void EnterKey()
        {
            var txt = inputField.text;
            // An empty submit only refocuses the field; nothing is echoed or stored.
            if (string.IsNullOrEmpty(txt))
            {
                inputField.ActivateInputField();
                return;
            }

            var isSuccessful = CompileCode(txt.ToLower());
            var color = isSuccessful ? Color.green : Color.red;
            
            AddTextToConsole(StringMethods.SetColorToText(txt, color));
            // The duplicate test is exact and case-sensitive, so save and Save stay separate
            // entries; a repeat of the same text is moved to the end so Up finds it first.
            if (_history.Contains(txt))
                _history.Remove(txt);
            _history.Add(txt);
            
            inputField.text = string.Empty;
            // Back to the blank position, so the next Up starts at this newest command.
            _historyIndex = 0;
            inputField.ActivateInputField();
        }

        public void AddTextToConsole(string txt)
        {
            // Each entry is preceded by a blank line, which keeps entries visually apart.
            history.text += "\n\n";
            history.text += txt;
        }

        /// <summary>
        /// Splits a lowercased command line into words and switches on the first. Each case either
        /// returns its result directly or sets complete and breaks out to the final return. Numeric
        /// arguments go through Convert, whose format and overflow exceptions are caught and turned
        /// into false.
        /// </summary>
        bool CompileCode(string code)
        {
            // Splitting on single spaces keeps empty words, so a double space shifts the
            // arguments: "add  money 5" becomes add, empty, money, 5 and misses the money match.
            var parameters = code.Split(" ");
            
            if (parameters.Length < 1)
                return false;

            // str__ is checked before the _active test, so it works while commands are locked;
            // nothing here sets _active back to false.
            if (parameters[0] == "str__")
            {
                _active = true;
                return true;
            }
            
            if (!_active)
                return false;

            // Assigned on every path that reaches a break; cases that already know their result
            // return instead.
            bool complete;
            switch (parameters[0])
            {
                case "pov":
                {
                    CameraController.Instance.LookFromEnvironmentObjectPov();
                    return true;
                }
                case "enlarge":
                {
                    // enlarge expects WxH: enlarge 10x20 splits into 10 and 20 and passes (10,
                    // 20). Because input is lowercased, 10X20 works too; without an x, size[1]
                    // throws and the catch reports failure.
                    if (parameters.Length <= 1)
                        return false;
                    try
                    {
                        var size = parameters[1].Split("x");
                        var first = Convert.ToInt32(size[0]);
                        var second = Convert.ToInt32(size[1]);
                        
                        MapManager.Instance.EnlargeMap(new Vector2Int(first,second));
                        complete = true;
                    }
                    catch
                    {
                        complete = false;
                    }
                    break;
                }
                case "unlock":
                {
                    if (parameters.Length <= 1)
                        return false;

                    // One letter picks the card group to unlock: e, i or t; any other word falls
                    // through to false.
                    switch (parameters[1])
                    {
                        case "e":
                        {
                            CustomEvents.UnlockEducationCards();
                            return true;
                        }
                        case "i":
                        {
                            CustomEvents.UnlockIndustryCards();
                            return true;
                        }
                        case "t":
                        {
                            CustomEvents.UnlockTourismCards();
                            return true;
                        }
                    }
                    return false;
                }
                case "ach":
                {
                    if (parameters.Length <= 1)
                        return false;
                    
                    // clear is the only sub-command; anything else fails.
                    switch (parameters[1])
                    {
                        case "clear":
                        {
                            SteamAchievementManager.Instance.ClearAchievements();
                            return true;
                        }
                        default:
                            return false;
                    }
                }
                case "video":
                {
                    TutorialManager.TestVideoTutorial();
                    return true;
                }
                case "save":
                {
                    // With no argument, the current run data is saved.
                    if (parameters.Length <= 1)
                    {
                        GameManager.Instance.Save(RunManager.Instance.GetData());
                        return true;
                    }

                    // reset is the only sub-command here; any other word returns false.
                    switch (parameters[1])
                    {
                        case "reset":
                        {
                            // A missing file or saves folder is skipped, so a reset also works
                            // before any save exists.
                            if (File.Exists(Application.persistentDataPath + "/saves/save.stratera"))
                                File.Delete(Application.persistentDataPath + "/saves/save.stratera");
                            GameManager.Instance.Reset();
                            return true;
                        }
                    }
                    return false;
                }
                case "car":
                {
                    // With a number, that many car tours start; 0 or a negative number loops zero
                    // times and still reports success, and a non-number fails. Without a number, a
                    // single tour starts.
                    if (parameters .Length > 1)
                    {
                        try
                        {
                            var count = Convert.ToInt32(parameters[1]);
                            for (var i = 0; i < count; i++)
                            {
                                EnvironmentManager.Instance.StartRandomCarTour();
                            }
                            complete = true;
                        }
                        catch
                        {
                            complete = false;
                        }
                    }
                    else
                    {
                        EnvironmentManager.Instance.StartRandomCarTour();
                        return true;
                    }
                    break;
                }
                case "human":
                {
                    // Same count handling as car: a number repeats the call, no argument runs it
                    // once.
                    if (parameters .Length > 1)
                    {
                        try
                        {
                            var count = Convert.ToInt32(parameters[1]);
                            for (var i = 0; i < count; i++)
                            {
                                EnvironmentManager.Instance.StartRandomHuman();
                            }
                            complete = true;
                        }
                        catch
                        {
                            complete = false;
                        }
                    }
                    else
                    {
                        EnvironmentManager.Instance.StartRandomHuman();
                        return true;
                    }
                    break;
                }
                case "easter":
                {
                    // Same count handling as car, for the rare human variant.
                    if (parameters .Length > 1)
                    {
                        try
                        {
                            var count = Convert.ToInt32(parameters[1]);
                            for (var i = 0; i < count; i++)
                            {
                                EnvironmentManager.Instance.StartRareRandomHuman();
                            }

                            complete = true;
                        }
                        catch
                        {
                            complete = false;
                        }
                    }
                    else
                    {
                        EnvironmentManager.Instance.StartRareRandomHuman();
                        return true;
                    } 
                    break;
                }
                    
                case "path":
                {
                    // Draws the path as cyan debug lines between consecutive tiles for 10 seconds;
                    // Debug.DrawLine shows them in the Scene view, or in the Game view with gizmos
                    // on.
                    var path = MapManager.Instance.GetRandomPath();
                    var map = MapManager.Instance.GridMap;
                    for (var i = 0; i < path.Count - 1; i++)
                    {
                        var t1 = path[i].Coordinate;
                        var t2 = path[i + 1].Coordinate;
                        // Each end is lifted from the tile's world position by (1, 0.2, 1) * 4,
                        // that is (4, 0.8, 4); a path of fewer than two tiles draws nothing.
                        Debug.DrawLine(GridMap.GetWorldPositionOfTile(t1.x, t1.y) + new Vector3(1, 0.2f, 1) * 4,
                        GridMap.GetWorldPositionOfTile(t2.x, t2.y) + new Vector3(1, 0.2f, 1) * 4, Color.cyan, 10);
                    }
                    return true;
                }
                case "draw":
                {
                    // No argument draws from the deck; pile draws from the discard pile; a number
                    // builds a card from that value and adds it straight to the hand.
                    if (parameters.Length < 2)
                    {
                        try
                        {
                            DeckManager.Instance.DrawCard();
                            complete = true;
                        }
                        catch
                        {
                            complete = false;
                        }
                        
                        break;
                    }

                    try
                    {
                        if (parameters[1] == "pile")
                        {
                            DeckManager.Instance.DrawCardFromDiscardPile();
                            complete = true;
                            // This break leaves the switch with complete already true, skipping
                            // the numeric branch.
                            break;
                        }
                        var intVal = Convert.ToInt32(parameters[1]);
                        HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(intVal));
                        complete = true;
                    }
                    catch
                    {
                        complete = false;
                    }

                    break;

                }
                case "tb":
                {
                    var events = CityEventsManager.Instance;
                    // Only + and - are accepted; each moves the trouble meter by one call.
                    if (parameters.Length < 2)
                        return false;
                    switch (parameters[1])
                    {
                        case "-":
                        {
                            events.DecreaseTroubleMeter();
                            return true;
                        }
                        case "+":
                        {
                            events.IncreaseTroubleMeter();
                            return true;
                        }
                        default:
                            return false;
                    }
                }
                case "shuffle":
                {
                    try
                    {
                        HandManager.Instance.ShuffleHand();
                        complete = true;
                    }
                    catch
                    {
                        complete = false;
                    }
                    
                    break;
                }
                case "add":
                {
                    // Every add form needs a target and an amount, so add money 50 is the minimum
                    // of three words.
                    if (parameters.Length < 3)
                        return false;
                    
                    switch (parameters[1])
                    {
                        case "maxmoney":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                // The typed amount goes in as the second argument, with the first
                                // fixed at 1.
                                ResourceManager.Instance.ChangeMaxMoneyBy(1, intVal);
                                complete = true;
                            }
                            catch (Exception e)
                            {
                                complete = false;
                            }
                            break;
                        }
                        case "money":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddMoney(intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }
                            break;
                        }
                        case "pop":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddPopulation(intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }
                            break;
                        }
                        case "water":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                // Resource amounts are the unit resource times the count: add
                                // water 5 passes CityResources.Water * 5.
                                ResourceManager.Instance.AddResource(CityResources.Water * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        // Short and long names share one body through stacked case labels.
                        case "ele":
                        case "electricity":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddResource(CityResources.Electricity * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }

                        case "env":
                        case "environment":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddResource(CityResources.Environment * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "safe":
                        case "safety":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddResource(CityResources.Safety * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "edu":
                        case "education":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                // Education, industry and tourism go to scores instead of
                                // resources, scaled the same way.
                                ResourceManager.Instance.AddScore(QuestScores.Education * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "officer":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddOfficer(intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "ind":
                        case "industry":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddScore(QuestScores.Industry * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "tourism":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.AddScore(QuestScores.Tourism * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        default:
                            // An unknown target returns false at once; known targets break out
                            // with complete set.
                            return false;
                    }
                    break;
                }
                
                case "spend":
                {
                    // Mirrors add for money, resources, officers and scores, but has no maxmoney
                    // or pop form.
                    if (parameters.Length < 3)
                        return false;
                    
                    switch (parameters[1])
                    {
                        case "money":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendMoney(intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }
                            break;
                        }
                        case "water":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendResource(CityResources.Water * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "ele":
                        case "electricity":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendResource(CityResources.Electricity * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }

                        case "env":
                        case "environment":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendResource(CityResources.Environment * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "safe":
                        case "safety":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendResource(CityResources.Safety * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }

                        case "officer":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendOfficer(intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "edu":
                        case "education":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendScore(QuestScores.Education * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "ind":
                        case "industry":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendScore(QuestScores.Industry * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "tourism":
                        {
                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                ResourceManager.Instance.SpendScore(QuestScores.Tourism * intVal);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        default:
                            return false;
                    }
                    break;
                }
                
                case "discard":
                {
                    // No argument calls the parameterless DiscardCard; all empties the hand; a
                    // number picks a slot.
                    if (parameters.Length < 2)
                    {
                        HandManager.Instance.DiscardCard();
                        return true;
                    }
                    
                    try
                    {
                        if (parameters[1] == "all")
                        {
                            HandManager.Instance.DiscardHand();
                            complete = true;
                            break;
                        }
                        var intVal = Convert.ToInt32(parameters[1]);
                        // The slot is 1-based: discard 1 takes Hand[0], and discard 0 would ask
                        // for Hand[-1]; a throw from the lookup or the conversion is caught and
                        // reported as failure.
                        HandManager.Instance.DiscardCard(HandManager.Instance.Hand[(intVal - 1)]);
                        complete = true;
                    }
                    catch
                    {
                        complete = false;
                    }
                    
                    break;
                }

                case "flipcoin":
                {
                    // Two fresh UnityEvents with no listeners are passed, so nothing is wired to
                    // the coin's result.
                    CoinFlipPanel.Instance.SpinCoin(new UnityEvent(), new UnityEvent());
                    return true;
                }

                case "event":
                {
                    var events = CityEventsManager.Instance;
                    // Most sub-commands start one named event through StartEvent; disaster,
                    // trouble, festival and reset use their own manager calls instead.
                    if (parameters.Length < 2)
                        return false;
                    
                    switch (parameters[1])
                    {
                        case "disaster":
                        {
                            events.SetRandomDisaster();
                            return true;
                        }
                        case "fire":
                        {
                            events.StartEvent(events.Fire);
                            return true;
                        }
                        case "disease":
                        {
                            events.StartEvent(events.Disease);
                            return true;
                        }
                        case "job":
                        {
                            events.StartEvent(events.JobCrisis);
                            return true;
                        }
                        case "crime":
                        {
                            events.StartEvent(events.OrganizedCrime);
                            return true;
                        }
                        case "draught":
                        {
                            events.StartEvent(events.Draught);
                            return true;
                        }
                        case "luxury":
                        {
                            events.StartEvent(events.LuxuryEmbargo);
                            return true;
                        }
                        case "communist":
                        {
                            events.StartEvent(events.CommunistStrike);
                            return true;
                        }
                        case "surgical":
                        {
                            events.StartEvent(events.SurgicalFailure);
                            return true;
                        }
                        case "ranout":
                        {
                            events.StartEvent(events.RanOutOfAsphalt);
                            return true;
                        }
                        case "costly":
                        {
                            events.StartEvent(events.CostlyMaintenance);
                            return true;
                        }
                        case "inflation":
                        {
                            events.StartEvent(events.Inflation);
                            return true;
                        }
                        case "utterly":
                        {
                            events.StartEvent(events.UtterlyRuinedPlans);
                            return true;
                        }
                        case "magnet":
                        {
                            events.StartEvent(events.TroubleMagnet);
                            return true;
                        }
                        case "migration":
                        {
                            events.StartEvent(events.UncontrolledMigration);
                            return true;
                        }
                        case "earthquake":
                        {
                            events.StartEvent(events.Earthquake);
                            return true;
                        }
                        case "pipe":
                        {
                            events.StartEvent(events.PipeLeak);
                            return true;
                        }
                        case "thunder":
                        {
                            events.StartEvent(events.ThunderCraze);
                            return true;
                        }
                        case "useless":
                        {
                            events.StartEvent(events.UselessCongress);
                            return true;
                        }
                        case "bureaucratic1":
                        {
                            events.StartEvent(events.BureaucraticDisturbance);
                            return true;
                        }
                        case "bureaucratic2":
                        {
                            events.StartEvent(events.BureaucraticFailure);
                            return true;
                        }
                        case "cursed":
                        {
                            events.StartEvent(events.Cursed);
                            return true;
                        }
                        case "peoples":
                        {
                            events.StartEvent(events.PeoplesWill);
                            return true;
                        }
                        case "festival":
                        {
                            // The pick queue is cleared before the festival pick screen is
                            // requested.
                            CardPickPanel.Instance.ClearQueue();
                            events.GetFestivalPickScreen(false);
                            return true;
                        }
                        case "trouble":
                        {
                            events.SetRandomTrouble();
                            return true;
                        }
                        case "reset":
                        {
                            events.ClearAllCondition();
                            return true;
                        }
                        default:
                        {
                            return false;
                        }
                    }
                }
                // getc opens the same pick screens as get, but without clearing CardPickPanel's
                // queue first.
                case "getc":
                {
                    if (parameters.Length < 2)
                        return false;

                    switch (parameters[1])
                    {
                        case "upgrade":
                        {
                            UpgradeManager.Instance.UpgradePickScreen();
                            return true;
                        }
                        case "cardpick":
                        {
                            // Cards from the active sets are shuffled, quest cards are filtered
                            // out, and the rest are offered as a pick.
                            var cards = DeckManager.Instance.FindCards(RunManager.Instance.ActiveSets);
                            cards.Shuffle();
                            CardPickPanel.Instance.GetPick(cards.Where(c => c.CardType() != CardType.Quest).ToList());
                            return true;
                        }
                        case "quest":
                        {
                            // Shuffle is called on questCardsPool itself; ToList then hands the
                            // panel a new list.
                            var cards = DeckManager.Instance.questCardsPool;
                            cards.Shuffle();
                            CardPickPanel.Instance.GetQuestPick(cards.ToList());
                            return true;
                        }
                    }
                    
                    return false;
                }
                
                case "get":
                {
                    if (parameters.Length < 2)
                        return false;

                    switch (parameters[1])
                    {
                        case "modes":
                        {
                            // Both keys are set to 1 in PlayerPrefs, which keeps them across
                            // sessions.
                            PlayerPrefs.SetInt("edu", 1);
                            PlayerPrefs.SetInt("ind", 1);
                            return true;
                        }
                        // The ! forms loop over a whole collection: every festival, every upgrade
                        // or every disaster at once.
                        case "!fest":
                        {
                            foreach (var e in CityEventsManager.Instance.Festivals)
                            {
                                CityEventsManager.Instance.StartEvent(e);
                            }
                            return true;
                        }
                        case "!upgrades":
                        {
                            foreach (var u in UpgradeManager.Instance.AllUpgrades)
                            {
                                UpgradeManager.Instance.GainUpgrade(u);
                            }
                            return true;
                        }
                        case "!disasters":
                        {
                            foreach (var d in CityEventsManager.Instance.Disasters)
                            {
                                CityEventsManager.Instance.StartEvent(d);
                            }
                            return true;
                        }
                        case "fire":
                        {
                            CityEventsManager.Instance.Fire.SetRandomFire();
                            return true;
                        }
                        case "goal":
                        {
                            GoalManager.Instance.SetDone();
                            return true;
                        }
                        case "upgrade":
                        {
                            CardPickPanel.Instance.ClearQueue();
                            UpgradeManager.Instance.UpgradePickScreen();
                            return true;
                        }
                        case "cardpick":
                        {
                            CardPickPanel.Instance.ClearQueue();
                            var cards = DeckManager.Instance.FindCards(RunManager.Instance.ActiveSets);
                            cards.Shuffle();
                            CardPickPanel.Instance.GetPick(cards.Where(c => c.CardType() != CardType.Quest).ToList());
                            return true;
                        }
                        case "quest":
                        {
                            CardPickPanel.Instance.ClearQueue();
                            var cards = DeckManager.Instance.questCardsPool;
                            cards.Shuffle();
                            CardPickPanel.Instance.GetQuestPick(cards.ToList());
                            return true;
                        }
                        case "alert":
                        {
                            // With no third word a red alert is gained with None type and reason;
                            // limit calls GetRedAlertLimit; any other third word fails.
                            if (parameters.Length < 3)
                            {
                                AlertManager.Instance.GainRedAlert(RedAlertType.None, RedAlertReason.None);
                                return true;
                            }

                            if (parameters[2] == "limit")
                            {
                                AlertManager.Instance.GetRedAlertLimit();
                                return true;
                            }

                            return false;
                        }
                        default:
                        {
                            return false;
                        }
                    }
                }
                
                case "map_mode":
                {
                    if (parameters.Length < 2)
                        return false;

                    var map = MapManager.Instance;
                    switch (parameters[1])
                    {
                        case "build":
                        {
                            if (parameters.Length < 3)
                                return false;

                            try
                            {
                                var intVal = Convert.ToInt32(parameters[2]);
                                // A number with no matching structure fails before the map state
                                // is touched.
                                var structure = DeckManager.Instance.FindStructure(intVal);
                                if (structure == null)
                                {
                                    complete = false;
                                    break;
                                }
                                
                                // The state is switched first and only then given the building.
                                map.ChangeState(map.BuildState);
                                map.BuildState.SetBuilding(structure);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }

                            break;
                        }
                        case "road":
                        {
                            if (parameters.Length < 3)
                                return false;

                            try
                            {
                                // Road size uses the same WxH form as enlarge: road 3x1 gives (3,
                                // 1).
                                var param = parameters[2].Split("x");
                                var first = Convert.ToInt32(param[0]);
                                var second = Convert.ToInt32(param[1]);
                                
                                map.ChangeState(map.GroupBuildState);
                                map.GroupBuildState.SetSize(new Vector2Int(first,second));
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }
                            break;                           
                        }
                        case "destroy":
                        {
                            try
                            {
                                // The static flag is set before the state change.
                                DestroyMapState.systemDestroy = true;
                                map.ChangeState(map.DestroyMapState);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }
                            break;
                        }
                        // Here default is a literal command word, separate from the default label
                        // below it.
                        case "default":
                        {
                            map.SetDefaultState();
                            return true;
                        }
                        default:
                            return false;
                    }

                    break;
                }

                case "set":
                {
                    if (parameters.Length < 2)
                        return false;

                    switch (parameters[1])
                    {
                        case "volume":
                        {
                            if (parameters.Length < 3)
                                return false;
                            try
                            {
                                // The value is a percentage: set volume 50 passes 0.5.
                                // Convert.ToSingle reads with the current culture, so the decimal
                                // separator follows the system settings.
                                var percent = Convert.ToSingle(parameters[2]);
                                SoundManager.Instance.SetVolume(percent / 100);
                                complete = true;
                            }
                            catch
                            {
                                complete = false;
                            }   
                            break;
                        }
                        default:
                            return false;
                    }

                    break;
                }

                case "quit":
                {
                    // Application.Quit has no effect in the editor.
                    Application.Quit();
                    return true;
                }

                case "restart":
                {
                    // OnRestart runs before scene 0 of the build is reloaded.
                    RunManager.Instance.OnRestart();
                    SceneManager.LoadScene(0);

                    return true;
                }
                case "lang":
                {
                    if (parameters.Length < 2)
                        return false;

                    // Two-letter codes map to languages; unknown codes fail.
                    switch (parameters[1])
                    {
                        case "en":
                        {
                            SettingsManager.Instance.SetLanguage(Language.English);
                            return true;
                        }
                        case "tr":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Turkish);
                            return true;
                        }
                        case "de":
                        {
                            SettingsManager.Instance.SetLanguage(Language.German);
                            return true;
                        }
                        case "fr":
                        {
                            SettingsManager.Instance.SetLanguage(Language.French);
                            return true;
                        }
                        case "zh":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Chinese);
                            return true;
                        }
                        case "ko":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Korean);
                            return true;
                        }
                        case "es":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Spanish);
                            return true;
                        }
                        case "ru":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Russian);
                            return true;
                        }
                        case "uk":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Ukrainian);
                            return true;
                        }
                        case "ja":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Japanese);
                            return true;
                        }
                        case "pt":
                        {
                            SettingsManager.Instance.SetLanguage(Language.Portuguese);
                            return true;
                        }
                        default:
                            return false;
                    }
                }
                case "list":
                {
                    if (parameters.Length < 2)
                        return false;
                    try
                    {
                        // pile lists the discard pile; any other word, such as deck, lists the
                        // deck.
                        var list = parameters[1] == "pile"
                            ? DeckManager.Instance.DiscardPile
                            : DeckManager.Instance.Deck;
                        var txt = string.Empty;
                        foreach (var card in list)
                        {
                            // Each card becomes a line like Name ($3), and the whole list is
                            // echoed in cyan as one entry.
                            txt += card.GetName() + " ($" + card.GetCost() + ")\n";
                        }
                        
                        AddTextToConsole(StringMethods.SetColorToText(txt,Color.cyan));
                        complete = true;
                    }
                    catch
                    {
                        // Failure here returns false directly instead of going through complete.
                        return false;
                    }

                    break;
                }
                default:
                    return false;
            }

            // Reached only by cases that break, whose outcome was stored in complete.
            return complete;
        }
    }
}
