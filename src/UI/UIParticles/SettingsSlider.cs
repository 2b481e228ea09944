/*
 * Wraps a Slider as a 0 to 1 setting and forwards its changes to ValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class SettingsSlider : SettingsParticle
    {
        [SerializeField] private Slider slider;

        private void Awake()
        {
            slider.onValueChanged.AddListener((a) => { OnValueChanged(); });
        }

        public void SetValue(float value)
        {
            // The value is clamped into 0 to 1, so 1.4 becomes 1. A changed value fires
            // onValueChanged and therefore ValueChanged.
            slider.value = Mathf.Clamp01(value);
        }

        public float GetValue()
        {
            return slider.value;
        }
    }
}
