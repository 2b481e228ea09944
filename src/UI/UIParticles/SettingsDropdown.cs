/*
 * Wraps a TMP_Dropdown as a setting and forwards its changes to ValueChanged.
 */
using TMPro;
using UnityEngine;

namespace UI.UIParticles
{
    public class SettingsDropdown : SettingsParticle
    {
        [SerializeField] private TMP_Dropdown dropdown;

        private void Awake()
        {
            dropdown.onValueChanged.AddListener((a) => { OnValueChanged(); });
        }

        public void SetSelected(int value)
        {
            // Clamps the value into the range 0 to options.Count.
            var clampedValue = Mathf.Clamp(value, 0, dropdown.options.Count);
            // Setting the value raises onValueChanged only when it differs, and through that
            // raises ValueChanged.
            dropdown.value = clampedValue;
        }

        public int GetSelected()
        {
            return dropdown.value;
        }
    }
}
