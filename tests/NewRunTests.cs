/*
 * Drives the main menu through PlayerHarness command strings and checks what ends up in
 * RunManager.gameMode, PlayerPrefs and the printed screen: the chosen mode, the town name and the
 * custom-mode settings. Buttons that are still locked are printed with a trailing " x", so a click
 * on them leaves the earlier choice in place. The custom-mode test writes a save with enough xp
 * and then restarts twice. Its edits must therefore come back after a restart, not from the
 * running session.
 */
using Managers;
using SaveSystem;
using SaveSystem.DataTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Choosing a mode, the town name and the custom-mode editor.</summary>
    public class NewRunTests
    {
        /// <summary>
        /// Path shared by every cloned mode button; a "#n" suffix on it addresses one clone, as in
        /// "#2", "#3", "#5" and "#7" below.
        /// </summary>
        private const string Buttons = "StartGamePanel/Panel/ButtonsParent/ModeButton(Clone)";

        [Fact]
        public void OpenModesCanBeChosenAndShowTheirRules()
        {
            // The third button is locked, which the "[... #3 x]" line confirms, so the click on it
            // changes nothing and the mode picked by the second button, id 1, stays chosen.
            var output = PlayerHarness.Play("click Play", $"click {Buttons}#2", $"click {Buttons}#3", "screen");

            Assert.Equal(1, RunManager.gameMode.id);
            Assert.Contains("StartGamePanel/Panel/ModeName: Short", output);
            Assert.Contains("StartGamePanel/Panel/Map: 15x15", output);
            Assert.Contains($"[MainMenuManager/{Buttons}#3 x]", output);
            Assert.Contains($"[MainMenuManager/{Buttons}#7 x]", output);
            Assert.Contains($"{Buttons}#7/ComingSoon: Coming soon", output);

            // The "ind" flag opens mode 5.
            PlayerPrefs.SetInt("ind", 1);
            // The restart lets the new "ind" preference take effect; after it the same third
            // button is no longer refused and selects mode 5.
            PlayerHarness.Continue(new[] { "click Play", $"click {Buttons}#3" }, restart: true);
            Assert.Equal(5, RunManager.gameMode.id);
        }

        [Fact]
        public void TownNameDefaultsToThePersonaAndIsCutToTwentyLetters()
        {
            PlayerHarness.Play("click Play");
            Assert.Equal("Player's Town", PlayerPrefs.GetString("townName"));

            var output = PlayerHarness.Continue(new[] { "type TextField Springfield Heights Garden Town", "screen" });
            // The typed text is longer than twenty characters and only the first twenty are kept:
            // "Springfield" is 11, the space 12, "Heights" 19, and the trailing space makes 20.
            Assert.Equal("Springfield Heights ", PlayerPrefs.GetString("townName"));
            Assert.Contains("StartGamePanel/Panel/TextField: \"Springfield Heights \"", output);
        }

        [Fact]
        public void CustomModeEditsAreKeptAfterARestart()
        {
            // Enough xp for the custom mode's unlock.
            PlayerHarness.Play();
            // Writes the save file directly with xp 250 before the restart, so the fifth mode
            // button is open when the menu loads.
            SerializeManager<AllData>.Save("save", new AllData { metaData = new MetaData { xp = 250 } });
            PlayerHarness.Continue(new[] { "click Play", $"click {Buttons}#5", "type MapSizeX 12", "type MapSizeY 9",
                "type CardDrawCount 3" }, restart: true);

            // A second restart with no edits: every value asserted below must have survived it.
            var output = PlayerHarness.Continue(new[] { "click Play", $"click {Buttons}#5", "screen" }, restart: true);
            var mode = System.GameManager.Instance.customMode;
            // Same, not Equal: the run uses GameManager's customMode object itself.
            Assert.Same(mode, RunManager.gameMode);
            Assert.Equal(new Vector2Int(12, 9), mode.mapRule.startingSize);
            Assert.Equal(3, mode.deckRules.cardDrawCount);
            Assert.Contains("StartGamePanel/Panel/Map: 12x9", output);
            Assert.Contains("StartGamePanel/Panel/Card: 3", output);
            Assert.Contains("CustomModPanel/MapSizeX: \"12\"", output);
        }
    }
}
