/*
 * Wraps a Toggle as a boolean setting and forwards its changes to ValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class SettingsToggle : SettingsParticle
    {
        [SerializeField] private Toggle toggle;

        private void Awake()
        {
            toggle.onValueChanged.AddListener((a) => { OnValueChanged(); });
        }

        public void SetValue(bool value)
        {
            // Changing isOn fires onValueChanged and therefore ValueChanged.
            toggle.isOn = value;
        }

        public bool GetValue()
        {
            return toggle.isOn;
        }
    }
}
