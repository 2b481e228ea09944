/*
 * Builds the mode picker and start screen. Start makes one ModeButton for each game mode from
 * GameManager, locking those that Control rejects, and adds non-clickable "coming soon" buttons
 * for fakeMods. Picking a regular mode or the custom mode fills in the name, description, image
 * and rule icons and stores the choice in RunManager.gameMode. OnOpen loads the town name and
 * reselects the first mode, and the input handlers trim the name to townNameLimit and save it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using Managers;
using Steamworks;
using ModeSystem;
using UI.Panels;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Enums;

namespace UI.UIPanels
{
    public class StartGamePanel : UIPanel
    {
        /// <summary>
        /// Mode whose rules UpdateIcons shows; ButtonClick and CustomModeButton set it before
        /// calling it.
        /// </summary>
        private GameMode _selectedMode;

        [SerializeField] private Button playButton;
        [SerializeField] private TMP_InputField textField;
        [SerializeField] private TMP_Text modeName;
        [SerializeField] private TMP_Text modeDesc;
        [SerializeField] private Image modeImage;
        [SerializeField] private ModeButton modeButton;
        [SerializeField] private Transform buttonsParent;

        [SerializeField] private TMP_Text res;
        [SerializeField] private TMP_Text officer;
        [SerializeField] private TMP_Text money;
        [SerializeField] private TMP_Text alert;
        [SerializeField] private TMP_Text tm;
        [SerializeField] private TMP_Text map;
        [SerializeField] private TMP_Text enlarge;
        [SerializeField] private TMP_Text card;

        /// <summary>
        /// Mode ids that the edu and ind PlayerPrefs flags open in Control.
        /// </summary>
        private List<int> _eduModes = new() { 8 };
        private List<int> _indModes = new() { 5 };

        private readonly List<ModeButton> _modeButtons = new();
        private readonly List<ModeButton> _fakeModeButtons = new();
        /// <summary>
        /// Taken from GameManager in Start; the same object is given to _customModPanel and used by
        /// CustomModeButton.
        /// </summary>
        private GameMode _activeCustomMode;

        [SerializeField] private List<GameMode> fakeMods = new();
        [SerializeField] private GameMode _customMode;
        [SerializeField] private CustomModPanel _customModPanel;
        [SerializeField] private int townNameLimit = 20;

        public static StartGamePanel Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void Start()
        {
            List<GameMode> gameModes = GameManager.Instance.gameModes;
            _activeCustomMode = GameManager.Instance.customMode;
            _customModPanel.Mode = _activeCustomMode;

            foreach (GameMode mode in gameModes)
            {
                // Random.Range on ints leaves out its upper bound, so the tilt is -10 to 9 degrees
                // and the offset -5 to 4. The same offset is used for both x and y.
                int randomAngle = UnityEngine.Random.Range(-10, 10);
                int randomOffset = UnityEngine.Random.Range(-5, 5);

                ModeButton modeBtn = Instantiate(modeButton, buttonsParent, true);
                // Child 2 of the button prefab is the lock image; child 3, used below, is the
                // coming soon marker.
                Transform lockImage = modeBtn.transform.GetChild(2);
                lockImage.transform.position = new Vector3(lockImage.transform.position.x + randomOffset,
                    lockImage.transform.position.y + randomOffset, 0);
                // Adds the random angle to the lock image's current tilt, in degrees.
                lockImage.transform.rotation = Quaternion.Euler(0, 0,
                    lockImage.transform.eulerAngles.z + randomAngle);


                modeBtn.SetMode(mode);

                bool control = Control(mode);

                modeBtn.interactable = control;
                lockImage.gameObject.SetActive(!control);
                _modeButtons.Add(modeBtn);
            }

            foreach (GameMode mode in fakeMods)
            {
                ModeButton modeBtn = Instantiate(modeButton, buttonsParent, true);
                modeBtn.SetMode(mode);

                GameObject comingSoon = modeBtn.transform.GetChild(3).gameObject;

                modeBtn.interactable = false;
                comingSoon.SetActive(true);

                // Scale is set to one after parenting, and OnOpen does the same each time the
                // panel opens.
                modeBtn.transform.localScale = Vector3.one;
                _fakeModeButtons.Add(modeBtn);
            }

            // Fires the first button's click handlers so the details start filled, and makes it
            // the focus target. gameModes must hold at least one mode.
            _modeButtons[0].onClick.Invoke();
            firstSelectedObject = _modeButtons[0].gameObject;

            playButton.interactable = true;
        }

        /// <summary>
        /// Checks in order. Ids 0 and 1 always pass. With the edu pref at 1, ids in _eduModes pass,
        /// and with ind at 1, ids in _indModes pass. Otherwise the mode needs a GameMode unlock
        /// whose value equals its id. For example, id 8 with edu at 1 passes without looking at
        /// progression.
        /// </summary>
        private bool Control(GameMode mode)
        {
            if (mode.id < 2)
            {
                return true;
            }

            if (PlayerPrefs.GetInt("edu") == 1)
            {
                if (_eduModes.Any(m => m == mode.id))
                {
                    return true;
                }
            }

            if (PlayerPrefs.GetInt("ind") == 1)
            {
                if (_indModes.Any(m => m == mode.id))
                {
                    return true;
                }
            }

            return ProgressionManager.Instance.GetUnlockedList(-1).Where(u => u.type == UnlockType.GameMode).Any(unlock => mode.id == unlock.value);
        }

        public override void OnOpen()
        {
            // GetString returns an empty string for a missing key, so the first visit stores the
            // persona name plus "'s Town" as the default.
            if (PlayerPrefs.GetString("townName") == string.Empty)
            {
                PlayerPrefs.SetString("townName", SteamFriends.GetPersonaName() + "'s Town");
            }

            textField.text = PlayerPrefs.GetString("townName");
            foreach (ModeButton btn in _modeButtons)
            {
                btn.UpdateText();
                btn.transform.localScale = Vector3.one;
            }

            foreach (ModeButton btn in _fakeModeButtons)
            {
                btn.UpdateText();
                btn.transform.localScale = Vector3.one;
            }
            
            // Each opening goes back to the first mode and selects it, replacing any earlier pick,
            // the custom mode included.
            _modeButtons[0].onClick.Invoke();
            _modeButtons[0].Select();
        }

        public override void OnClose()
        {
        }

        /// <summary>
        /// Shows each rule as a number, "∞" for a limit that is switched off, or "X" for a feature
        /// that is off. Resources show a quarter of startingResources.Total. The trouble meter
        /// shows troubleDay/meterLenght when troubles are on, for example "3/10", and only the
        /// length when they are off.
        /// </summary>
        private void UpdateIcons()
        {
            res.text = _selectedMode.resourceRules.resourceActive
                ? (_selectedMode.resourceRules.startingResources.Total / 4).ToString()
                : "∞";
            officer.text = _selectedMode.resourceRules.resourceActive
                ? _selectedMode.resourceRules.startingOfficer.ToString()
                : "∞";
            money.text = _selectedMode.resourceRules.moneyActive
                ? _selectedMode.resourceRules.startingMaxMoney.ToString()
                : "∞";
            alert.text = _selectedMode.alertRules.redAlertsActive
                ? _selectedMode.alertRules.redAlertLimit.ToString()
                : "∞";
            string additionalTm =
                _selectedMode.cityEventsRule.troublesActive ? _selectedMode.cityEventsRule.troubleDay + "/" : "";
            tm.text = _selectedMode.cityEventsRule.troubleMeterActive
                ? additionalTm + _selectedMode.cityEventsRule.meterLenght
                : "X";
            map.text = _selectedMode.mapRule.startingSize.x + "x" + _selectedMode.mapRule.startingSize.y;
            enlarge.text = _selectedMode.mapRule.mapEnlargeActive
                ? _selectedMode.mapRule.enlargeSize.x + "x" + _selectedMode.mapRule.enlargeSize.y
                : "X";
            card.text = _selectedMode.deckRules.cardDrawCount.ToString();
        }

        /// <summary>
        /// Shows the custom mode panel and makes the custom mode the run's mode. A null image keeps
        /// the previous sprite.
        /// </summary>
        public void CustomModeButton()
        {
            _customModPanel.gameObject.SetActive(true);
            _selectedMode = _activeCustomMode;

            if (_activeCustomMode.image != null)
            {
                modeImage.sprite = _activeCustomMode.image;
            }

            modeName.text = _activeCustomMode.title.ToString();
            modeDesc.text = _activeCustomMode.description.ToString();
            UpdateIcons();
            RunManager.gameMode = _activeCustomMode;
        }

        /// <summary>
        /// Handles regular modes: hides the custom panel, then shows and stores the given mode. A
        /// null image keeps the previous sprite.
        /// </summary>
        public void ButtonClick(GameMode gameMode)
        {
            _customModPanel.gameObject.SetActive(false);
            _selectedMode = gameMode;

            if (gameMode.image != null)
            {
                modeImage.sprite = gameMode.image;
            }

            modeName.text = gameMode.title.ToString();
            modeDesc.text = gameMode.description.ToString();
            UpdateIcons();
            RunManager.gameMode = gameMode;
        }

        /// <summary>
        /// Cuts the text to its first townNameLimit characters, writes it back to the field and
        /// saves it under townName. With the default limit, a 25-character name becomes its first
        /// 20.
        /// </summary>
        public void InputFieldChangedEvent()
        {
            string townName = textField.text;

            if (textField.text.Length > townNameLimit)
            {
                townName = textField.text.Substring(0, townNameLimit);
            }

            textField.text = townName;
            PlayerPrefs.SetString("townName", townName);
        }

        public void InputFieldStringChangedEvent()
        {
            string townName = textField.text;

            if (textField.text.Length > townNameLimit)
            {
                townName = textField.text.Substring(0, townNameLimit);
            }

            textField.text = townName;
            // Same trimming as InputFieldChangedEvent, but it saves the field's text after that
            // text has been reassigned.
            PlayerPrefs.SetString("townName", textField.text);
        }
    }
}
