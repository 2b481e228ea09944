using System;
using Classes;
using ModeSystem;
using TMPro;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Panels
{
    /// <summary>
    /// The editor of the custom game mode, shown by StartGamePanel while that mode is selected.
    /// Each edit goes into the mode at once and is stored through GameManager.SaveCustomMode, which
    /// GameManager.Start reads back on the next launch.
    /// </summary>
    public class CustomModPanel : MonoBehaviour
    {
        [SerializeField] private TMP_InputField startingResources;
        [SerializeField] private TMP_InputField startingOfficer;
        [SerializeField] private TMP_InputField startingMaxMoney;
        [SerializeField] private TMP_InputField redAlertLimit;
        [SerializeField] private Toggle troubleMeterActive;
        [SerializeField] private TMP_InputField meterLength;
        [SerializeField] private TMP_InputField cardDrawCount;
        [SerializeField] private TMP_InputField mapSizeX;
        [SerializeField] private TMP_InputField mapSizeY;
        [SerializeField] private TMP_InputField enlargeSizeX;
        [SerializeField] private TMP_InputField enlargeSizeY;

        private (TMP_InputField field, Func<int> get, Action<int> set)[] _values;

        public GameMode Mode { get; set; }

        private void Awake()
        {
            _values = new (TMP_InputField, Func<int>, Action<int>)[]
            {
                // Only the environment count is stored, so every resource takes the one value.
                (startingResources, () => Mode.resourceRules.startingResources.environment,
                    v => Mode.resourceRules.startingResources = CityResources.One * v),
                (startingOfficer, () => Mode.resourceRules.startingOfficer,
                    v => Mode.resourceRules.startingOfficer = v),
                (startingMaxMoney, () => Mode.resourceRules.startingMaxMoney,
                    v => Mode.resourceRules.startingMaxMoney = v),
                (redAlertLimit, () => Mode.alertRules.redAlertLimit, v => Mode.alertRules.redAlertLimit = v),
                // A stored length of 0 means "meter off", so an active meter keeps at least 1.
                (meterLength, () => Mode.cityEventsRule.meterLenght,
                    v => Mode.cityEventsRule.meterLenght = Math.Max(1, v)),
                (cardDrawCount, () => Mode.deckRules.cardDrawCount, v => Mode.deckRules.cardDrawCount = v),
                (mapSizeX, () => Mode.mapRule.startingSize.x, v => Mode.mapRule.startingSize.x = Math.Max(1, v)),
                (mapSizeY, () => Mode.mapRule.startingSize.y, v => Mode.mapRule.startingSize.y = Math.Max(1, v)),
                (enlargeSizeX, () => Mode.mapRule.enlargeSize.x, v => Mode.mapRule.enlargeSize.x = v),
                (enlargeSizeY, () => Mode.mapRule.enlargeSize.y, v => Mode.mapRule.enlargeSize.y = v),
            };

            foreach ((TMP_InputField field, Func<int> _, Action<int> set) in _values)
            {
                field.onEndEdit.AddListener(text =>
                {
                    // An empty field keeps the old value.
                    if (int.TryParse(text, out int value))
                    {
                        set(value);
                        Save();
                    }

                    Show();
                });
            }

            troubleMeterActive.onValueChanged.AddListener(on =>
            {
                Mode.cityEventsRule.troubleMeterActive = on;
                Save();
            });
        }

        private void OnEnable()
        {
            Show();
        }

        private void Show()
        {
            if (Mode == null)
            {
                return;
            }

            foreach ((TMP_InputField field, Func<int> get, Action<int> _) in _values)
            {
                field.SetTextWithoutNotify(get().ToString());
            }

            troubleMeterActive.SetIsOnWithoutNotify(Mode.cityEventsRule.troubleMeterActive);
        }

        private void Save()
        {
            GameManager.Instance.SaveCustomMode();
            // Selecting the custom mode again refreshes StartGamePanel's rule icons.
            StartGamePanel.Instance.CustomModeButton();
        }
    }
}
