/*
 * Keeps player settings in PlayerPrefs and applies them. On first launch, Start writes default
 * values and picks a language from the system language. It then reads every setting back and
 * applies it through the public setters. Each setter both applies its value and stores it, so any
 * later change from the UI is persisted immediately.
 */
using Classes;
using UnityEngine;

namespace Managers
{
    public class SettingsManager : MonoBehaviour
    {
        public static SettingsManager Instance { get; private set; }

        public bool Tutorials { get; private set; } = true;
        public float MouseSensitive { get; private set; } = 1;

        /// <summary>
        /// Set from the stored "lang" index; on first launch with an unmatched system language that
        /// key is unset, so GetInt returns 0.
        /// </summary>
        public Enums.Language Language { get; private set; }

        /// <summary>
        /// The first instance survives scene loads; any duplicate destroys its whole GameObject.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else Destroy(gameObject);
        }

        private void Start()
        {
            // Defaults are written only while "init3" is 0, and the flag is set at the end of this
            // block, so they are written once.
            if (PlayerPrefs.GetInt("init3") == 0)
            {
                PlayerPrefs.SetInt("quality", 2);
                PlayerPrefs.SetInt("init2", 1);
                PlayerPrefs.SetInt("windowed", 0);
                PlayerPrefs.SetFloat("volume", 0.5f);
                PlayerPrefs.SetFloat("music", 0.5f);
                PlayerPrefs.SetFloat("sfx", 0.5f);
                PlayerPrefs.SetFloat("sens", 0.5f);
                PlayerPrefs.SetInt("tutorial", 1);
                PlayerPrefs.SetInt("windowed", 0);

                // Only these four system languages map to non-zero language indices.
                if (Application.systemLanguage.ToString() == "Turkish")
                    PlayerPrefs.SetInt("lang", 1);
                if (Application.systemLanguage.ToString() == "German")
                    PlayerPrefs.SetInt("lang", 2);
                if (Application.systemLanguage.ToString() == "French")
                    PlayerPrefs.SetInt("lang", 3);
                if (Application.systemLanguage.ToString() == "Chinese")
                    PlayerPrefs.SetInt("lang", 4);

                PlayerPrefs.SetInt("init3", 1);
            }

            // Read after the defaults block, so a first launch applies the 0.5 volumes just
            // stored.
            SoundManager.Instance.SetVolume(PlayerPrefs.GetFloat("volume"));
            SoundManager.Instance.SetMusicVolume(PlayerPrefs.GetFloat("music"));
            SoundManager.Instance.SetSfxVolume(PlayerPrefs.GetFloat("sfx"));

            // These setters write the same values back to PlayerPrefs as they apply them.
            SetGraphicQuality(PlayerPrefs.GetInt("quality"));
            SetSens(PlayerPrefs.GetFloat("sens"));
            SetWindowedMode(PlayerPrefs.GetInt("windowed") == 1);
            SetLanguage((Enums.Language)PlayerPrefs.GetInt("lang"));
            Tutorials = PlayerPrefs.GetInt("tutorial") == 1;
        }

        public void SetSens(float sensitivity)
        {
            MouseSensitive = sensitivity;
            PlayerPrefs.SetFloat("sens", sensitivity);
        }

        public void SetTutorial(bool value)
        {
            Tutorials = value;
            PlayerPrefs.SetInt("tutorial", value ? 1 : 0);
        }

        public void SetGraphicQuality(int value)
        {
            QualitySettings.SetQualityLevel(value, true);
            PlayerPrefs.SetInt("quality", value);
        }

        /// <summary>
        /// Static and does not touch instance state. Fullscreen keeps the monitor's current
        /// resolution at 60 Hz, while windowed mode always uses 1600x900.
        /// </summary>
        public static void SetWindowedMode(bool value)
        {
            if (!value)
            {
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                var res = Screen.currentResolution;
                Screen.SetResolution(res.width, res.height, FullScreenMode.FullScreenWindow, 60);
            }
            else
            {
                Screen.fullScreenMode = FullScreenMode.Windowed;
                Screen.SetResolution(1600, 900, false, 60);
            }
            PlayerPrefs.SetInt("windowed", value ? 1 : 0);
        }

        public void SetLanguage(Enums.Language lang)
        {
            Language = lang;
            LocalizationManager.LocalizeObjects();
            PlayerPrefs.SetInt("lang", (int)lang);
        }
    }
}
