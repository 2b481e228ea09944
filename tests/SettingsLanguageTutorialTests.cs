/*
 * Drives the menu and pause-menu settings, the language, tutorials and message popups through
 * PlayerHarness. Each test checks the applied Unity state, the stored PlayerPrefs and the path:
 * value lines printed by "screen". Play starts on a fresh data folder. Continue with restart: true
 * starts the player again on the same folder, so stored choices are read back. Run and
 * RunToTutorial build the command list for a new run, with chosen commands before it in the menu
 * and after it in the game.
 */
using System.Linq;
using Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Settings, language, tutorials and message popups.</summary>
    public class SettingsLanguageTutorialTests
    {
        private static readonly string[] TutorialsOff = { "click Settings", "set Tutorial off", "click Back" };

        /// <summary>
        /// The header line that "screen" prints while the day-1 tutorial is open.
        /// </summary>
        private const string FirstDay = "VideoTutorialPanel/Panel/Header: First Day";

        /// <summary>The before commands in the menu, a new run, then the after commands in it.</summary>
        private static string[] Run(string[] before, params string[] after)
        {
            var newRun = new[] { "click Play", "click ButtonsParent/ModeButton(Clone)#2", "type TextField Town", "click PlayButton" };
            // The order is: the menu commands, the new run, three seconds for the run to load,
            // then the in-game commands.
            return before.Concat(newRun).Append("wait 3").Concat(after).ToArray();
        }

        /// <summary>A new run, waited until the day-1 tutorial is due, then the screen.</summary>
        private static string[] RunToTutorial(params string[] before) => Run(before, "wait 10", "screen");

        [Fact]
        public void MenuSettingIsAppliedStoredAndShownAgainAfterARestart()
        {
            PlayerHarness.Play("click Settings", "set Music 0.2", "set WindowedMode on", "click Back");
            var music = SoundManager.Instance.GetComponent<AudioSource>();
            // The slider's 0.2 is scaled by the 0.5 master level, so the source plays at 0.1,
            // while the stored preference keeps the slider value of 0.2.
            Assert.Equal(0.1f, music.volume, 3);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal(1600, Screen.width);
            Assert.Equal(0.2f, PlayerPrefs.GetFloat("music"));

            // The restart reads the stored preferences back, so the volume and the printed slider
            // state must both survive it.
            var output = PlayerHarness.Continue(new[] { "screen" }, restart: true);
            Assert.Equal(0.1f, SoundManager.Instance.GetComponent<AudioSource>().volume, 3);
            output += PlayerHarness.Continue(new[] { "click Settings", "screen" });
            Assert.Contains("SettingsPanel/Panel/Music: 0.2", output);
            Assert.Contains("SettingsPanel/Panel/WindowedMode: on", output);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void PauseMenuSettingIsAppliedStoredAndShownAgain()
        {
            PlayerHarness.Play(Run(TutorialsOff, "key MainInputs.Pause", "click Settings", "set MouseSens 0.9", "click Back"));
            Assert.Equal(0.9f, SettingsManager.Instance.MouseSensitive, 3);
            Assert.Equal(0.9f, PlayerPrefs.GetFloat("sens"), 3);
            // Back from the settings opened in the pause menu returns to the pause panel, not the
            // main menu.
            Assert.Equal("PausePanel", UIManager.Instance.activePanel.name);
            Assert.Contains("Canvas/SettingsPanel/Panel/MouseSens: 0.9", PlayerHarness.Continue(new[] { "click Settings", "screen" }));
        }

        [Fact]
        public void PerformanceModeIsTheLowQualityAndShowsItsStateAfterARestart()
        {
            var output = PlayerHarness.Play("click Settings", "set PerformanceMode on", "screen");
            // Performance mode sets quality level 0, and the dropdown prints its index with the
            // level name.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Contains("SettingsPanel/Panel/QualityDropdown: 0 Low", output);

            output = PlayerHarness.Continue(new[] { "click Settings", "screen" }, restart: true);
            Assert.Contains("SettingsPanel/Panel/PerformanceMode: on", output);
            output = PlayerHarness.Continue(new[] { "set PerformanceMode off", "screen" });
            // Turning it off sets level 2, the High entry.
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            Assert.Contains("SettingsPanel/Panel/QualityDropdown: 2 High", output);
            // Picking the low quality in the dropdown turns the toggle on with it.
            output = PlayerHarness.Continue(new[] { "set QualityDropdown 0", "screen" });
            Assert.Contains("SettingsPanel/Panel/PerformanceMode: on", output);
        }

        [Fact]
        public void LanguageSwitchRelocalizesTheMenuAndSurvivesARestart()
        {
            // Dropdown entry 2 is German, as the language check after the restart confirms.
            var output = PlayerHarness.Play("click Settings", "set LanguageDropdown 2", "screen");
            Assert.Contains("MainPanel/Panel/Play/Text: Spielen", output);
            Assert.Contains("SettingsPanel/Panel/Music/Header: Musik", output);
            Assert.Contains("SettingsPanel/Panel/QualityDropdown: 2 Hoch", output);

            output = PlayerHarness.Continue(new[] { "screen" }, restart: true);
            Assert.Contains("MainPanel/Panel/Play/Text: Spielen", output);
            Assert.Equal(Enums.Language.German, SettingsManager.Instance.Language);
            // Texts read later come in that language too; the console switches back.
            output = PlayerHarness.Continue(RunToTutorial());
            Assert.Contains("VideoTutorialPanel/Panel/Header: Erster Tag", output);
            // OkButton closes the tutorial before the console opens; the console's switch back to
            // English is stored as lang 0.
            output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("lang en")
                .Prepend("click OkButton").Concat(new[] { "key MainInputs.Pause", "click Settings", "screen" }).ToArray());
            Assert.Contains("Canvas/SettingsPanel/Panel/Music/Header: Music", output);
            Assert.Equal(0, PlayerPrefs.GetInt("lang"));
        }

        [Fact]
        public void DayOneTutorialShowsOnceWithTutorialsOnAndNeverWithThemOff()
        {
            var output = PlayerHarness.Play(RunToTutorial());
            Assert.Contains(FirstDay, output);
            PlayerHarness.Continue(new[] { "set UnderstandToggle on", "click OkButton" });
            // Only a close with the understood tick stores tutor5 as 1, which stops the tutorial
            // on later runs.
            Assert.Equal(1, PlayerPrefs.GetInt("tutor5"));

            output = PlayerHarness.Continue(RunToTutorial(), restart: true);
            Assert.DoesNotContain("VideoTutorialPanel/Panel/Header", output);

            // Play resets the data folder, and TutorialsOff is used there, so neither the tutorial
            // nor its button popup may appear.
            output = PlayerHarness.Play(RunToTutorial(TutorialsOff));
            Assert.DoesNotContain("VideoTutorialPanel/Panel/Header", output);
            Assert.DoesNotContain("MessagePopupWithButton", output);
        }

        [Fact]
        public void MessagePopupsAppearAndCloseAsAsked()
        {
            var output = PlayerHarness.Play(Run(TutorialsOff, PlayerHarness.TypeInConsole("event fire").Append("screen").ToArray()));
            Assert.Contains("MessagesParent/WarningPopup(Clone)/Header: Fire", output);
            output = PlayerHarness.Continue(new[] { "wait 6", "screen" });
            Assert.DoesNotContain("WarningPopup", output);

            // Called directly on the manager, not through a console command.
            MessageManager.Instance.ShowButtonMessage(new Classes.LocalizedTitle("Note"), new Classes.LocalizedText("Read me"));
            // One with a button waits for it.
            Assert.Contains("MessagePopupWithButton(Clone)/Header: Note", PlayerHarness.Continue(new[] { "wait 20", "screen" }));
            Assert.DoesNotContain("MessagePopupWithButton", PlayerHarness.Continue(new[] { "click Close", "wait 1", "screen" }));
        }

        [Fact]
        public void ResetTutorialsShowsASeenTutorialAgain()
        {
            PlayerHarness.Play(RunToTutorial().Concat(new[] { "set UnderstandToggle on", "click OkButton" }).ToArray());
            var output = PlayerHarness.Continue(RunToTutorial("click Settings", "click ResetTutorials", "click Back"), restart: true);
            Assert.Contains(FirstDay, output);
            // Closed without the understood tick, a tutorial comes back.
            PlayerHarness.Continue(new[] { "click OkButton" });
            // Closing without the tick leaves tutor5 at 0, so the next run shows the tutorial
            // again.
            Assert.Equal(0, PlayerPrefs.GetInt("tutor5"));
            Assert.Contains(FirstDay, PlayerHarness.Continue(RunToTutorial(), restart: true));
        }

        [Fact]
        public void InGermanTheModesTheHandAndTheHudTooltipsShowNoMissingOrEmptyText()
        {
            var output = PlayerHarness.Play("click Settings", "set LanguageDropdown 2", "set Tutorial off", "click Back",
                "click Play", "screen");
            // Each of the eight mode buttons must print a text line in German.
            Assert.Equal(8, output.Split('\n').Count(l => l.Contains("ModeButton(Clone)") && l.Contains("/Text: ")));
            Assert.Contains("ModeButton(Clone)#1/Text: Klassisch", output);
            // Skip(1) drops Run's leading "click Play", because the mode list is already open from
            // the commands above.
            output += PlayerHarness.Continue(Run(new string[0], "screen", "hover WaterText", "screen").Skip(1).ToArray());
            Assert.All(CardSystem.HandManager.Instance.Hand, c => Assert.False(string.IsNullOrEmpty(c.GetName())));
            Assert.Contains("BuildingCard(Clone)/NameText: Haus", output);
            Assert.Contains("PointerInfoBox/ContextField: <size=20><b>Wasser</b></size>", output);
            Assert.DoesNotContain("UI_MISSING_", output);
        }

        [Theory]
        [InlineData("German", Enums.Language.German, "Spielen", "Demnächst")]
        [InlineData("Japanese", Enums.Language.English, "Play", "Coming soon")]
        public void FirstStartTakesTheSystemLanguageOnlyOnce(string system, Enums.Language expected, string play, string soon)
        {
            // The player takes its system language from this variable; the finally block clears it
            // so that later tests start without it. Japanese is not offered, so English is
            // expected.
            System.Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", system);
            try
            {
                var output = PlayerHarness.Play("screen", "click Play", "screen", "click Back");
                Assert.Equal(expected, SettingsManager.Instance.Language);
                Assert.Contains("MainPanel/Panel/Play/Text: " + play, output);
                // The mode list's label in that language; the tip is left for Play to pick.
                Assert.Equal(2, output.Split('\n').Count(l => l.EndsWith("/ComingSoon: " + soon)));
                Assert.DoesNotContain("TipsText", output);

                // After the first start the stored choice wins over the system language.
                PlayerHarness.Continue(new[] { "click Settings", "set LanguageDropdown 0" });
                // After the restart, the stored entry 0 (English) wins over the system language
                // that is still set.
                output = PlayerHarness.Continue(new[] { "screen" }, restart: true);
                Assert.Contains("MainPanel/Panel/Play/Text: Play", output);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", null);
            }
        }
    }
}
