/*
 * Launches the program to the main menu and drives its buttons and keys, checking the screen text
 * and which panel is active after each step. Menu casts the active interface manager of
 * GameManager to MainMenuManager, and Active reads the name of that manager's active panel. So
 * both only work while the menu scene is loaded. Most tests also check that the screen text holds
 * no exception lines.
 */
using System.IO;
using Managers;
using UI.UIPanels;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Launch to the main menu, its navigation, and quitting.</summary>
    public class MenuTests
    {
        /// <summary>
        /// The cast throws if any other interface manager is active, for example in the game scene.
        /// </summary>
        private static MainMenuManager Menu => (MainMenuManager)System.GameManager.Instance.activeInterfaceManager;

        private static string Active => Menu.activePanel.name;

        [Fact]
        public void LaunchShowsTheMenuWithVersionAndMusic()
        {
            var output = PlayerHarness.Play("screen");

            // The version comes from Application.version; after launch the save file must already
            // exist and the music clip must be playing.
            Assert.Contains("MainMenuManager/Version: v" + Application.version, output);
            Assert.DoesNotContain("HighScore", output);
            Assert.DoesNotContain("exception:", output);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "saves", "save.stratera")));
            var music = SoundManager.Instance.GetComponent<AudioSource>();
            Assert.NotNull(music.clip);
            Assert.True(music.isPlaying);
            // GameManager.Start ran before StartGamePanel.Start: the custom mode was there to take.
            Assert.NotNull(System.GameManager.Instance.customMode);
            // Kit.Get reads the private _activeCustomMode field, and Same requires that field to
            // hold the very GameMode object on GameManager.
            Assert.Same(System.GameManager.Instance.customMode,
                Player.Kit.Get<ModeSystem.GameMode>(StartGamePanel.Instance, "_activeCustomMode"));
        }

        [Fact]
        public void ButtonsOpenTheirPanels()
        {
            // The "wait 3" before the Leaderboard click gives that button time to become usable;
            // without it the leaderboard screen would not open.
            var output = PlayerHarness.Play("click Credits", "screen", "click Back", "click Settings", "screen", "click Back",
                "wait 3", "click Leaderboard", "screen", "click Back", "click Play", "screen");

            Assert.Contains("CreditsPanel/Panel/Title: Credits", output);
            Assert.Contains("SettingsPanel/Panel/Volume: 0.5", output);
            Assert.Contains("LeaderboardPanel/Panel/Buttons#1/TextObj: Classic", output);
            Assert.Contains("StartGamePanel/Panel/ModeName: Classic", output);
            Assert.Equal("StartGamePanel", Active);
            Assert.DoesNotContain("exception:", output);
            Assert.DoesNotContain("error:", output);
        }

        [Fact]
        public void MenuKeysActOnlyOnTheMainPanelAndInteractableButtons()
        {
            // The leaderboard button waits for the boards to download.
            var output = PlayerHarness.Play("key MainMenuWorldCanvas.Leaderboard", "screen");
            // The key press leaves MainPanel active while the Leaderboard button is still shown
            // with its "x" mark.
            Assert.Contains("Leaderboard x]", output);
            Assert.Equal("MainPanel", Active);

            // The Credits key opens its panel, and the Settings key that follows does nothing,
            // because MainPanel is no longer active.
            PlayerHarness.Continue(new[] { "key MainMenuWorldCanvas.Credits", "key MainMenuWorldCanvas.Settings" });
            Assert.Equal("CreditsPanel", Active);
        }

        [Fact]
        public void EscapeAndBackKeyGoBackWhilePauseDoesNothingInTheMenu()
        {
            // Pause leaves the Controls panel open. Escape and the back key each step back one
            // panel: Controls to Settings, then Settings to Main.
            PlayerHarness.Play("click Settings", "click Controls", "key MainInputs.Pause");
            Assert.Equal("ControlsPanel", Active);

            PlayerHarness.Continue(new[] { "key MainInputs.Escape" });
            Assert.Equal("SettingsPanel", Active);

            PlayerHarness.Continue(new[] { "key MainMenuWorldCanvas.BackKey" });
            Assert.Equal("MainPanel", Active);
        }

        [Fact]
        public void ControlsPanelShowsTheKeyboardOrTheGamepadPage()
        {
            var output = PlayerHarness.Play("click Settings", "click Controls", "screen");
            Assert.Contains("ControlsPanel/Panel/Keyboard: ", output);
            Assert.DoesNotContain("ControlsPanel/Panel/Gamepad", output);

            // Any gamepad key swaps the page, so only one of the two pages shows at a time.
            output = PlayerHarness.Continue(new[] { "key GamepadInputs.GamepadAnyKey", "screen" });
            Assert.Contains("ControlsPanel/Panel/Gamepad: ", output);
            Assert.DoesNotContain("ControlsPanel/Panel/Keyboard", output);
        }

        [Fact]
        public void QuitButtonAndKeyEndTheProgram()
        {
            // After Quit the player has ended, and the screen holds no menu objects.
            var output = PlayerHarness.Play("click Quit", "screen");
            Assert.True(PlayerHarness.Player.Ended);
            Assert.DoesNotContain("MainMenuManager/", output);

            PlayerHarness.Play("key MainMenuWorldCanvas.Quit");
            Assert.True(PlayerHarness.Player.Ended);
        }
    }
}
