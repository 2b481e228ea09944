/*
 * Edits game settings live. OnOpen copies the current language, quality, volumes, sensitivity,
 * tutorial, performance and windowed values into temp fields and pushes them into the widgets. The
 * listeners added in Awake store each new widget value and apply it at once through
 * SettingsManager or SoundManager. Quality and performance mode are linked, so the dropdown sets
 * the toggle and the toggle picks a dropdown level. OnClose does nothing, so changes stay applied.
 */
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.UIPanels
{
    public class SettingsPanel : UIPanel
    {
        [SerializeField] private UIParticles.SettingsDropdown languageDropdown;
        [SerializeField] private UIParticles.SettingsDropdown qualityDropdown;

        [SerializeField] private UIParticles.SettingsSlider volume;
        [SerializeField] private UIParticles.SettingsSlider sfx;
        [SerializeField] private UIParticles.SettingsSlider music;
        [SerializeField] private UIParticles.SettingsSlider mouseSens;
        [SerializeField] private UIParticles.SettingsToggle tutorial;
        [SerializeField] private UIParticles.SettingsToggle performanceMode;
        [SerializeField] private UIParticles.SettingsToggle windowedMode;

        /// <summary>
        /// Last value seen for each control, filled in OnOpen and updated by the listeners.
        /// </summary>
        private int _tempLanguage;
        private int _tempQuality;

        private float _tempSfx;
        private float _tempMusic;
        private float _tempVolume;
        private float _tempSens;
        private bool _tempTutorial;
        private bool _tempPerformance;
        private bool _tempWindowed;

        public override void OnOpen()
        {
            _tempLanguage = (int) SettingsManager.Instance.Language;
            _tempQuality = QualitySettings.GetQualityLevel();

            _tempMusic = SoundManager.Instance.MusicVolume;
            _tempSfx = SoundManager.Instance.SfxVolume;
            _tempVolume = SoundManager.Instance.Volume;
            _tempTutorial = SettingsManager.Instance.Tutorials;
            _tempSens = SettingsManager.Instance.MouseSensitive;
            // Performance mode has no stored value of its own; it is read as quality level 0.
            _tempPerformance = QualitySettings.GetQualityLevel() == 0;
            // A missing key reads as 0, so windowed mode shows as off until 1 has been stored.
            _tempWindowed = PlayerPrefs.GetInt("windowed") == 1;

            languageDropdown.SetSelected(_tempLanguage);
            qualityDropdown.SetSelected(_tempQuality);

            sfx.SetValue(_tempSfx);
            music.SetValue(_tempMusic);
            volume.SetValue(_tempVolume);
            tutorial.SetValue(_tempTutorial);
            mouseSens.SetValue(_tempSens);
            performanceMode.SetValue(_tempPerformance);
            windowedMode.SetValue(_tempWindowed);
        }

        public override void OnClose()
        {
        }

        /// <summary>
        /// Writes 0 to the keys tutor0 through tutor19, the same key pattern VideoTutorialPanel
        /// saves under. Ids of 20 or more are left as they are.
        /// </summary>
        public void ResetTutorials()
        {
            for (var i = 0; i < 20; i++)
            {
                PlayerPrefs.SetInt("tutor" + i, 0);
            }
        }

        private void Awake()
        {
            // Each listener follows one pattern: read the widget, keep the value in its temp
            // field, then apply it through the manager that owns it.
            mouseSens.ValueChanged.AddListener(delegate
            {
                _tempSens = mouseSens.GetValue();
                SettingsManager.Instance.SetSens(_tempSens);
            });

            tutorial.ValueChanged.AddListener(delegate
            {
                _tempTutorial = tutorial.GetValue();
                SettingsManager.Instance.SetTutorial(_tempTutorial);
            });

            windowedMode.ValueChanged.AddListener(delegate
            {
                _tempWindowed = windowedMode.GetValue();
                SettingsManager.SetWindowedMode(_tempWindowed);
            });

            volume.ValueChanged.AddListener(delegate
            {
                _tempVolume = volume.GetValue();
                SoundManager.Instance.SetVolume(_tempVolume);
            });

            sfx.ValueChanged.AddListener(delegate
            {
                _tempSfx = sfx.GetValue();
                SoundManager.Instance.SetSfxVolume(_tempSfx);
            });

            music.ValueChanged.AddListener(delegate
            {
                _tempMusic = music.GetValue();
                SoundManager.Instance.SetMusicVolume(_tempMusic);
            });

            languageDropdown.ValueChanged.AddListener(delegate
            {
                _tempLanguage = languageDropdown.GetSelected();
                SettingsManager.Instance.SetLanguage((Enums.Language) _tempLanguage);
            });

            qualityDropdown.ValueChanged.AddListener(delegate
            {
                _tempQuality = qualityDropdown.GetSelected();
                SettingsManager.Instance.SetGraphicQuality(_tempQuality);
                // Keeps the toggle in step with the level: choosing level 0 turns performance mode
                // on, and any other level turns it off. For example, selecting 2 sets the toggle
                // false.
                performanceMode.SetValue(_tempQuality == 0);
            });

            performanceMode.ValueChanged.AddListener(delegate
            {
                _tempPerformance = performanceMode.GetValue();
                // Performance mode is quality level 0; turning it off goes back to the default
                // level 2.
                if (_tempPerformance != (QualitySettings.GetQualityLevel() == 0))
                {
                    qualityDropdown.SetSelected(_tempPerformance ? 0 : 2);
                }
            });
        }
    }
}
