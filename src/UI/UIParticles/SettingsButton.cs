/*
 * Turns a list of buttons into a single-choice setting. Clicking one highlights it, stores its
 * index, and raises ValueChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class SettingsButton : SettingsParticle
    {
        [SerializeField] private Color selectedColor;
        [SerializeField] private Color defColor;
        [SerializeField] private List<Button> buttons;

        private int _selected;

        /// <summary>
        /// In C# 5 and later each loop iteration captures its own button, so each listener selects
        /// the button it was attached to.
        /// </summary>
        private void Awake()
        {
            foreach (var button in buttons)
            {
                button.onClick.AddListener(() => { SelectButton(button); });
            }
        }

        /// <summary>
        /// Resets every button to the default colour before tinting the chosen one, so only one
        /// button appears selected at a time.
        /// </summary>
        private void SelectButton(Button button)
        {
            _selected = buttons.IndexOf(button);
            foreach (var b in buttons)
            {
                b.GetComponent<Image>().color = defColor;
            }

            button.GetComponent<Image>().color = selectedColor;

            // Also raised when SetSelected is called from code, not only on a user click.
            OnValueChanged();
        }

        public void SetSelected(int value)
        {
            // With three buttons, a value of 7 clamps to index 2 and a value of -1 clamps to index
            // 0.
            var clampedValue = Mathf.Clamp(value, 0, buttons.Count - 1);
            SelectButton(buttons[clampedValue]);
        }

        public int GetSelected()
        {
            return _selected;
        }
    }
}
