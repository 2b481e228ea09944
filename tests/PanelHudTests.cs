/*
 * Plays a run through PlayerHarness and checks the UI around it: the pause menu and the panel
 * stack under Back and Escape, the deck and discard inspectors, hover tooltips, the HUD texts and
 * the red alerts. It also covers the menus after a game over, the pause-menu links and the name
 * markup of StringMethods.HandleNames. Each test starts from PlayerHarness.NewRun and then feeds
 * more commands through Run. It reads state from manager singletons and from the text that
 * "screen" prints. Panel state is read through Active, the name of UIManager's active panel.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CardSystem;
using CardSystem.Cards;
using Managers;
using UI.UIPanels;
using UI.UIPanels.UpgradePanel;
using Xunit;

namespace Tests
{
    /// <summary>The pause menu and panel stack, the deck inspector, tooltips and the HUD.</summary>
    public class PanelHudTests
    {
        // Tutorials off, so no tutorial panel takes the keys.
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>
        /// Runs more commands in the current session and returns what they printed.
        /// </summary>
        private static string Run(params string[] commands) => PlayerHarness.Continue(commands);

        /// <summary>
        /// Null when no panel is open, so Assert.Null(Active) means every panel is closed.
        /// </summary>
        private static string Active => UIManager.Instance.activePanel?.name;

        [Fact]
        public void PauseOpensAndEscapeAndBackKeyWalkThePanelStack()
        {
            PlayerHarness.Play(NewRun);
            // Pausing hides the whole PlayerUI and turns the hand off, so no hand input is taken
            // behind the menu.
            var output = Run("key MainInputs.Pause", "screen");
            Assert.Equal("PausePanel", Active);
            Assert.Contains("[Canvas/PausePanel/Panel/AbandonRun]", output);
            Assert.DoesNotContain("PlayerUI/", output);
            Assert.False(HandManager.Instance.Active);

            Run("click Settings", "click Controls");
            Assert.Equal("ControlsPanel", Active);
            // BackKey and Escape each close only the top panel: Controls returns to Settings, then
            // Settings returns to Pause.
            Run("key UIControls.BackKey");
            Assert.Equal("SettingsPanel", Active);
            Run("key MainInputs.Escape");
            Assert.Equal("PausePanel", Active);

            output = Run("click Continue", "screen");
            Assert.Null(Active);
            // The turn text shows that the HUD is back and still on day 1 after the pause.
            Assert.Contains("Canvas/PlayerUI/Days/TurnText: 1", output);
            // The UI camera is back with the HUD: the hand shows, and H hides and shows both.
            Assert.Contains("UICamera/HandParent/", output);
            // The first Hide removes both the PlayerUI and the hand slots; the second, below,
            // brings both back.
            output = Run("key UIControls.Hide", "screen");
            Assert.DoesNotContain("PlayerUI/", output);
            Assert.DoesNotContain("HandParent/", output);
            output = Run("key UIControls.Hide", "screen");
            Assert.Contains("PlayerUI/", output);
            Assert.Contains("UICamera/HandParent/", output);
            Assert.True(HandManager.Instance.Active);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void MainMenuLeavesTheRunAtItsLastDayAndPlayContinuesIt()
        {
            PlayerHarness.Play(NewRun);
            PlayerHarness.EndDay();
            // From the pause menu after one EndDay, so the run is saved on day 2.
            var output = Run("key MainInputs.Pause", "click MainMenu", "screen");
            Assert.Contains("[MainMenuManager/MainPanel/Panel/Play]", output);

            // "wait 3" gives the run time to load; ActiveTurn 2 shows that the run went on from
            // where it stopped and did not start a new one.
            Run("click Play", "wait 3");
            Assert.Equal(2, RunManager.Instance.ActiveTurn);
        }

        [Fact]
        public void DeckAndPileButtonsShowTheirCardsAndGiveTheViewsBack()
        {
            PlayerHarness.Play(NewRun);
            // Discarding the whole hand fills the discard pile, so both inspectors have cards to
            // show.
            Run(PlayerHarness.TypeInConsole("discard all"));
            foreach (var (button, cards) in new[] { ("DeckButton", DeckManager.Instance.Deck), ("PileButton", DeckManager.Instance.DiscardPile) })
            {
                var output = Run("click " + button, "screen");
                Assert.Equal("DeckInspectPanel", Active);
                // Each kind has its own pool of views, so the views group by kind, each kind in
                // the cards' order.
                var shown = Regex.Matches(output, @"CardsPanel/(\w+)\(Clone\)[^/]*/CardName: (.*)")
                    .Select(m => (m.Groups[1].Value, m.Groups[2].Value.Trim())).ToList();
                foreach (var (kind, type) in new[] { ("Action", typeof(ActionCard)), ("Building", typeof(BuildingCard)), ("Road", typeof(RoadCard)) })
                {
                    // For each kind the names shown must equal the cards of that type, in the
                    // cards' order, and no other card.
                    Assert.Equal(cards.Where(type.IsInstanceOfType).Select(c => c.GetName()),
                        shown.Where(s => s.Item1 == kind).Select(s => s.Item2));
                }

                Assert.NotEmpty(shown);
                // After Escape the panel is closed and holds no UICard views, which shows that the
                // views were handed back.
                Run("key MainInputs.Escape");
                Assert.Null(Active);
                Assert.Empty(DeckInspectPanel.Instance.GetComponentsInChildren<UI.UICard>());
            }
        }

        [Fact]
        public void TooltipsShowOnHoverAfterTheirDelayAndHideOnLeave()
        {
            PlayerHarness.Play(NewRun);
            // Water has a tooltip; TownName, hovered next, has none, so moving the pointer there
            // also hides the box.
            var output = Run("hover WaterText", "screen");
            Assert.Contains("PointerInfoBox/ContextField: <size=20><b>Water</b></size>", output);
            output = Run("hover TownName", "screen");
            Assert.DoesNotContain("PointerInfoBox", output);

            // New House names the House card: its text shows the name, and its box after 1.5 s.
            Run(PlayerHarness.TypeInConsole("draw 2407"));
            var newHouse = HandManager.Instance.Hand.Last();
            output = Run("hover " + Player.Player.PathOf(newHouse.transform.parent), "screen");
            Assert.Contains("/DescriptionText: Add a <color=#000000>\"House\"</color> to your hand.", output);
            Assert.DoesNotContain("PointerCardInfoBox", output);
            // Right after the hover the card box is absent; it shows only after the extra wait.
            output = Run("wait 1", "screen");
            Assert.Contains("PointerCardInfoBox/Buildings/CardName: House", output);
            output = Run("hover TownName", "screen");
            Assert.DoesNotContain("PointerCardInfoBox", output);
        }

        [Fact]
        public void HideTogglesTheHudAndItsTextsFollowTheirEvents()
        {
            PlayerHarness.Play(NewRun);
            Assert.DoesNotContain("PlayerUI/", Run("key UIControls.Hide", "screen"));
            var output = Run("key UIControls.Hide", "screen");
            // A fresh run starts with an empty trouble meter and all three red alerts gray.
            Assert.Contains("TroubleMeter/TroubleMeter: fill 0", output);
            Assert.Equal(3, Regex.Matches(output, "RedAlert#\\d: gray").Count);

            // The navigation panel brings the HUD along; a second press closes it and leaves no
            // panel open.
            Run("key UIControls.PlayerUINavigationKey");
            Assert.Equal("PlayerUINavigationPanel", Active);
            Assert.Contains("PlayerUI/", Run("screen"));
            Run("key UIControls.PlayerUINavigationKey");
            Assert.Null(Active);

            AlertManager.Instance.GainRedAlert(Enums.RedAlertType.None, Enums.RedAlertReason.None);
            // Console commands set officers, money, population, water and trouble; "wait 2" lets
            // the HUD texts follow the events they raise.
            Run(PlayerHarness.TypeInConsole("add officer 2", "spend money 1", "add pop 5", "spend water 1", "tb +"));
            output = Run("wait 2", "screen");
            foreach (var text in new[] { "Money/OfficerText: 2", "Money/MoneyText: 1/2", "Level/PopulationText: 5/20",
                         "Resources/WaterText: 2", "TroubleMeter/TroubleMeter: fill 0.14", "Canvas/PlayerUI/TownName: Town" })
            {
                Assert.Contains(text, output);
            }

            // The alert gained above lights one icon white: two of the three stay gray.
            Assert.Equal(2, Regex.Matches(output, "RedAlert#\\d: gray").Count);
            Assert.Contains("RedAlert#1: white", output);

            // A House's votes reach the counter at once.
            var tile = GridSystem.MapManager.Instance.GridMap.GetAllTiles()
                .First(t => t.GetStructure() == null && t.CanBuild());
            // Plays the card in the first slot on a free, buildable tile, which raises the vote
            // count in the asserts below.
            output = Run("click HandParent/CardSlot(Clone)#1", $"tile {tile.Coordinate.x} {tile.Coordinate.y}", "screen");
            Assert.True(RunManager.Instance.Vote > 0);
            // The "\r" is removed so the "\n" closes the number and the check matches the whole
            // value, for example "5" but not "50".
            Assert.Contains($"PlayerUI/VoteCounter: {RunManager.Instance.Vote}\n", output.Replace("\r", ""));
            // EndDay's own output is joined with a fresh screen, and the day and draw texts come
            // from that screen.
            output = PlayerHarness.EndDay() + Run("screen");
            Assert.Contains("Days/TurnText: 2", output);
            Assert.Contains("Deck/DrawCardCountInfo: 1", output);
        }

        [Fact]
        public void AfterAGameOverThePauseMenuOffersRestartNotAbandon()
        {
            PlayerHarness.Play(NewRun);
            // The day 2 pick is open when the run is abandoned: it closes with the run.
            Run("key UIControls.Enter", "wait 3");
            Assert.False(CardPickPanel.Instance.ActionEnabled);
            // Abandoning the run brings up GameOverPanel and turns ActionEnabled back on, since
            // the pick closed with the run.
            Run("key MainInputs.Pause", "click AbandonRun", "wait 3");
            Assert.Equal("GameOverPanel", Active);
            Assert.True(CardPickPanel.Instance.ActionEnabled);

            // Escape closes the game-over panel, and the pause menu then offers Restart and no
            // AbandonRun.
            var output = Run("key MainInputs.Escape", "key MainInputs.Pause", "screen");
            Assert.DoesNotContain("CardPickPanel/", output);
            Assert.Contains("[Canvas/PausePanel/Panel/Restart]", output);
            Assert.DoesNotContain("AbandonRun", output);

            // Restart begins a fresh run on day 1 with the hand on, and its pause menu has
            // AbandonRun again.
            Run("click PausePanel/Panel/Restart", "wait 3");
            Assert.Equal(1, RunManager.Instance.ActiveTurn);
            Assert.True(HandManager.Instance.Active);
            Assert.Contains("[Canvas/PausePanel/Panel/AbandonRun]", Run("key MainInputs.Pause", "screen"));
        }

        [Fact]
        public void PauseLinksPrintTheirAddressesAndQuitEnds()
        {
            PlayerHarness.Play(NewRun);
            // Each link click prints a log line instead of opening anything; the Feedback click
            // also unlocks the "ach15" achievement checked below.
            var output = Run("key MainInputs.Pause", "click StorePage", "click Feedback", "click Wiki");
            Assert.Contains("log: open https://store.steampowered.com/app/2198070/", output);
            Assert.Contains("log: open https://links.example/game_page", output);
            Assert.Contains("log: overlay wiki.example", output);
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ach15", out var feedback) && feedback);

            Run("click Quit");
            // Quit ends the harness's player.
            Assert.True(PlayerHarness.Player.Ended);
        }

        [Fact]
        public void ACardOrPerkNameInATextKeepsALongerIdWithTheSameStartWhole()
        {
            PlayerHarness.Play(NewRun);
            // Renumbering card 1002 to 10010 and the sandbox perk to 12 makes each new id start
            // with an older one, 1001 and 1. The result "House, Rubble, Draw, Sandbox" shows that
            // "!c10010" and "!p12" are read as whole ids and not as 1001 and 1 followed by more
            // digits.
            DeckManager.Instance.FindCardInfo(1002).id = 10010;
            PerkSystem.MayorPerkManager.Instance.SandboxPerk.Info.id = 12;
            Assert.Equal("<color=#000000>\"House\"</color>, <color=#000000>\"Rubble\"</color>, "
                         + "<color=#000000>\"Draw\"</color>, <color=#000000>\"Sandbox\"</color>",
                Classes.StringMethods.HandleNames("!c1001, !c10010, !p1, !p12", UnityEngine.Color.black));
        }
    }
}
