/*
 * Persistent singleton with three jobs: it routes escape and pause input to the active interface
 * manager, keeps an editable copy of the custom game mode in PlayerPrefs, and reads and writes a
 * single save file through SerializeManager. Awake builds the input bindings. Start restores the
 * custom mode, or writes it on the first run, and then loads meta progression into
 * ProgressionManager. Each save method first loads the current record through GetSaveData, changes
 * some fields and writes the whole record back.
 */
using System.Collections.Generic;
using Classes;
using ModeSystem;
using SaveSystem;
using SaveSystem.DataTypes;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;

namespace System
{
    public class GameManager : MonoBehaviour
    {
        private const string SaveName = "save";

        public static GameManager Instance { get; private set; }

        /// <summary>
        /// Must be assigned before escape or pause is pressed, because both handlers read it
        /// without a null check.
        /// </summary>
        public Interfaces.InterfaceManager activeInterfaceManager;

        private PlayerControls _playerControls;
        /// <summary>
        /// Shared by escape and pause, so a press of either one blocks both for the cooldown.
        /// </summary>
        private bool _escapeReady = true;

        /// <summary>
        /// True while the control input is held, from its start event until its cancel event.
        /// </summary>
        public bool ControlKey { get; private set; }

        public List<GameMode> gameModes;

        /// <summary>
        /// Runtime copy that the game edits, kept out of serialization. It is cloned in Start from
        /// the _customMode asset.
        /// </summary>
        [NonSerialized]
        public GameMode customMode;

        [SerializeField]
        private GameMode _customMode;

        /// <summary>
        /// Awake runs before OnEnable, so _playerControls already exists here. Only the kept
        /// instance toggles its input.
        /// </summary>
        private void OnEnable()
        {
            if (Instance != this)
            {
                return;
            }

            _playerControls.Enable();
        }

        private void OnDisable()
        {
            if (Instance != this)
            {
                return;
            }

            _playerControls.Disable();
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            _playerControls = new PlayerControls();
            // Escape and pause act on the start of a press, while Control uses both its start and
            // cancel events to hold a flag.
            _playerControls.MainInputs.Escape.started += _ => OnEscapeKey();
            _playerControls.MainInputs.Pause.started += _ => OnPauseKey();
            _playerControls.MainInputs.Control.started += _ => ControlKey = true;
            _playerControls.MainInputs.Control.canceled += _ => ControlKey = false;
        }

        private void Start()
        {
            if (customMode == null)
            {
                // Instantiate clones the asset, so edits to customMode never change the asset
                // itself.
                customMode = Instantiate(_customMode);

                // GetInt returns 0 for a missing key, so the first run writes the template's
                // values and marks them written; later runs read those values back.
                if (PlayerPrefs.GetInt("customModeInit") == 0)
                {
                    SaveCustomMode();
                    PlayerPrefs.SetInt("customModeInit", 1);
                }
                else
                {
                    // Only the environment component of the starting resources is saved, and it is
                    // restored as One times that number: a stored 7 gives One * 7.
                    customMode.resourceRules.startingResources = CityResources.One *
                                                                 PlayerPrefs.GetInt("customRes");
                    customMode.resourceRules.startingOfficer = PlayerPrefs.GetInt("customOfficer");
                    customMode.resourceRules.startingMaxMoney = PlayerPrefs.GetInt("customMaxMoney");
                    customMode.alertRules.redAlertLimit = PlayerPrefs.GetInt("customAlert");

                    // A stored 0 means the trouble meter is off, and any other value is its
                    // length. A meter saved as active with length 0 therefore comes back inactive.
                    if (PlayerPrefs.GetInt("customMeter") == 0)
                    {
                        customMode.cityEventsRule.troubleMeterActive = false;
                    }
                    else
                    {
                        customMode.cityEventsRule.troubleMeterActive = true;
                        customMode.cityEventsRule.meterLenght = PlayerPrefs.GetInt("customMeter");
                    }

                    customMode.deckRules.cardDrawCount = PlayerPrefs.GetInt("customDrawCount");
                    customMode.mapRule.startingSize = new Vector2Int(PlayerPrefs.GetInt("customMapSizeX"),
                        PlayerPrefs.GetInt("customMapSizeY"));
                    customMode.mapRule.enlargeSize = new Vector2Int(PlayerPrefs.GetInt("customEnlargeSizeX"),
                        PlayerPrefs.GetInt("customEnlargeSizeY"));
                }
            }

            Load();
        }

        /// <summary>
        /// Must write the same keys that Start reads; renaming a key on one side only makes Start
        /// restore 0 for it.
        /// </summary>
        public void SaveCustomMode()
        {
            PlayerPrefs.SetInt("customRes", customMode.resourceRules.startingResources.environment);
            PlayerPrefs.SetInt("customOfficer", customMode.resourceRules.startingOfficer);
            PlayerPrefs.SetInt("customMaxMoney", customMode.resourceRules.startingMaxMoney);
            PlayerPrefs.SetInt("customAlert", customMode.alertRules.redAlertLimit);
            PlayerPrefs.SetInt("customMeter",
                !customMode.cityEventsRule.troubleMeterActive
                    ? 0
                    : customMode.cityEventsRule.meterLenght);
            PlayerPrefs.SetInt("customDrawCount", customMode.deckRules.cardDrawCount);
            PlayerPrefs.SetInt("customMapSizeX", customMode.mapRule.startingSize.x);
            PlayerPrefs.SetInt("customMapSizeY", customMode.mapRule.startingSize.y);
            PlayerPrefs.SetInt("customEnlargeSizeX", customMode.mapRule.enlargeSize.x);
            PlayerPrefs.SetInt("customEnlargeSizeY", customMode.mapRule.enlargeSize.y);
        }

        /// <summary>
        /// Acts only while the interface is active; OnPauseKey is the reverse and acts only while
        /// it is inactive.
        /// </summary>
        private void OnEscapeKey()
        {
            if (!activeInterfaceManager.isActive)
            {
                return;
            }

            if (!_escapeReady)
            {
                return;
            }

            _escapeReady = false;
            // The cooldown re-arms after 0.3 seconds, so repeated presses inside that window are
            // dropped.
            StartCoroutine(PauseEscapeCooldownHandler());

            activeInterfaceManager.OnEscapeKey();
        }

        private void OnPauseKey()
        {
            if (activeInterfaceManager.isActive)
            {
                return;
            }

            if (!_escapeReady)
            {
                return;
            }

            _escapeReady = false;
            StartCoroutine(PauseEscapeCooldownHandler());

            activeInterfaceManager.OnPauseKey();
        }

        private System.Collections.IEnumerator PauseEscapeCooldownHandler()
        {
            yield return new WaitForSeconds(0.3f);
            _escapeReady = true;
        }

        /// <summary>
        /// When nothing loads, writes a new save holding the current progression meta data and no
        /// run, then reads the file again. The returned object is therefore a fresh read on every
        /// call.
        /// </summary>
        public AllData GetSaveData()
        {
            if (SerializeManager<AllData>.Load(SaveName) == null)
            {
                SerializeManager<AllData>.Save(SaveName, new AllData
                {
                    metaData = Managers.ProgressionManager.Instance.GetData(),
                    runData = null,
                });
            }

            return SerializeManager<AllData>.Load(SaveName);
        }

        /// <summary>
        /// If nothing loads, Save writes a new record. If loading still returns null,
        /// ProgressionManager is told through OnDataNull instead of being loaded.
        /// </summary>
        private void Load()
        {
            var allData = SerializeManager<AllData>.Load(SaveName);

            if (allData == null)
            {
                Save();
            }

            allData = SerializeManager<AllData>.Load(SaveName);

            if (allData == null)
            {
                Managers.ProgressionManager.Instance.OnDataNull();
                return;
            }

            Managers.ProgressionManager.Instance.Load(allData.metaData);
        }

        /// <summary>
        /// Writes a blank MetaData only when no save loads. An existing save is reloaded unchanged
        /// and then handed to ProgressionManager, as in Load.
        /// </summary>
        public void Reset()
        {
            var allData = SerializeManager<AllData>.Load(SaveName);
            if (allData == null)
            {
                var newAllData = new AllData
                {
                    metaData = new MetaData(),
                    runData = null,
                };
                SerializeManager<AllData>.Save(SaveName, newAllData);
            }

            allData = SerializeManager<AllData>.Load(SaveName);

            if (allData == null)
            {
                Managers.ProgressionManager.Instance.OnDataNull();
                return;
            }

            Managers.ProgressionManager.Instance.Load(allData.metaData);
        }

        /// <summary>
        /// Replaces the meta data with current progression and clears the stored run.
        /// </summary>
        public void Save()
        {
            var allData = GetSaveData();
            allData.metaData = Managers.ProgressionManager.Instance.GetData();
            allData.runData = null;
            SerializeManager<AllData>.Save(SaveName, allData);
        }

        /// <summary>
        /// Changes only highScore; the meta and run data stay as loaded.
        /// </summary>
        public void Save(int score)
        {
            var allData = GetSaveData();
            allData.highScore = score;
            SerializeManager<AllData>.Save(SaveName, allData);
        }

        /// <summary>
        /// Stores the run next to the existing meta data, which is left as loaded.
        /// </summary>
        public void Save(RunData runData)
        {
            var allData = GetSaveData();
            allData.runData = runData;
            SerializeManager<AllData>.Save(SaveName, allData);
        }
    }
}
