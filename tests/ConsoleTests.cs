/*
 * Types developer-console commands in a fresh run and checks both their effect on the managers and
 * the console's own history line in the screen dump. Console wraps its lines with TypeInConsole,
 * while Run sends raw harness steps for keys, clicks and tile picks. History takes the last
 * history line of a dump, so it reflects the newest screen. Private state such as the grid state,
 * the pick queue and the POV camera is read with Kit.Get to confirm what a command changed.
 */
using System.Linq;
using CameraControl;
using CardSystem;
using CityEventSystem;
using GridSystem;
using GridSystem.GridStates;
using Managers;
using UI;
using UI.UIPanels;
using UI.UIPanels.UpgradePanel;
using UI.UIParticles;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The developer console, its gate and history, and its command families.</summary>
    public class ConsoleTests
    {
        private static string Run(params string[] commands) => PlayerHarness.Continue(commands);

        private static string Console(params string[] lines) => Run(PlayerHarness.TypeInConsole(lines));

        /// <summary>
        /// Last() picks the newest screen's history when the text holds several dumps.
        /// </summary>
        private static string History(string output) =>
            output.Split('\n').Last(l => l.StartsWith("Canvas/DeveloperConsole/Panel/History"));

        [Fact]
        public void LinesRunOnlyAfterTheUnlockWordAndTheHistoryColoursAndRecallsThem()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var resources = ResourceManager.Instance;
            var money = resources.Money;
            // Quote opens the console, and a line entered before the unlock word leaves money
            // untouched.
            Run("key UIControls.Quote");
            Run(PlayerHarness.Enter("add money 5"));
            Assert.Equal(money, resources.Money);

            // After str__, lines run. The history marks str__ and the valid add in green, and the
            // unknown or malformed lines in red, the double-spaced add among them. Entries are
            // separated by " /  / ".
            var output = Run(PlayerHarness.Enter("str__", "add money 5", "enlarge 3", "add  money 5", "teleport", "get goal")
                .Append("screen").ToArray());
            Assert.Equal(money + 5, resources.Money);
            Assert.Contains("<color=#FF0000>add money 5</color> /  / <color=#00FF00>str__</color> /  / " +
                            "<color=#00FF00>add money 5</color> /  / <color=#FF0000>enlarge 3</color> /  / " +
                            "<color=#FF0000>add  money 5</color> /  / <color=#FF0000>teleport</color>", History(output));
            // No star quest runs on day 1: the exception comes back in yellow, and its line stays
            // in the field.
            Assert.Contains("<color=#FFEB04>-- / NullReferenceException", History(output));

            // Up steps back from the line left in the field, first to teleport and then to the
            // double-spaced add. Down goes back to teleport and, past the newest line, to an empty
            // field.
            var field = "Canvas/DeveloperConsole/Panel/InputField: ";
            Assert.Contains(field + "\"teleport\"", Run("key DevConsole.Up", "screen"));
            Assert.Contains(field + "\"add  money 5\"", Run("key DevConsole.Up", "screen"));
            Assert.Contains(field + "\"teleport\"", Run("key DevConsole.Down", "screen"));
            Assert.Contains(field + "\"\"", Run("key DevConsole.Down", "screen"));

            // Closed, the console takes no line.
            Run("type InputField add money 5", "key UIControls.Quote", "key DevConsole.Enter");
            Assert.Equal(money + 5, resources.Money);
        }

        [Fact]
        public void CardCommandsDrawDiscardShuffleAndListTheDeck()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var hand = HandManager.Instance;
            var deck = DeckManager.Instance;
            var cards = hand.CardCount;
            var inDeck = deck.Deck.Count;
            // Together the four lines leave the hand size unchanged, take one card out of the deck
            // and put two in the pile.
            Console("draw", "draw 2006", "discard", "discard 1");
            Assert.Equal(cards, hand.CardCount);
            Assert.Equal(inDeck - 1, deck.Deck.Count);
            Assert.Equal(2, deck.DiscardPile.Count);

            // draw pile moves one card from the pile into the hand, and after shuffle one card is
            // left in the pile.
            Console("draw pile", "shuffle");
            Assert.Equal(cards + 1, hand.CardCount);
            Assert.Single(deck.DiscardPile);

            var output = Console("list deck", "list pile", "discard all");
            Assert.Equal(0, hand.CardCount);
            // Quote opens the console again to dump its history. The deck listing appears there as
            // "Name ($cost)" entries joined by " / ", checked against the deck's first three
            // cards.
            var lines = History(Run("key UIControls.Quote", "screen"));
            Assert.Contains(string.Join(" / ", deck.Deck.Take(3).Select(c => c.GetName() + " ($" + c.GetCost() + ")")), lines);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void ResourceCommandsAddAndSpendEachResourceAndScore()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var resources = ResourceManager.Instance;
            var maxMoney = resources.MaxMoney;
            var r = resources.Resources;
            var (electricity, environment, safety) = (r.electricity, r.environment, r.safety);
            var (industry, education) = (resources.Scores.industry, resources.Scores.education);
            var events = CityEventsManager.Instance;
            // ele, env, ind and education name resources and scores, and each moves by exactly the
            // typed amount. The meter goes from 0 to 1 here: +1, +1, then -1.
            Console("add maxmoney 2", "add ele 2", "spend env 1", "add safety 3", "add ind 3", "spend education 1",
                "tb +", "tb +", "tb -");
            // The typed number is the days of one more money.
            Assert.Equal(maxMoney + 1, resources.MaxMoney);
            Assert.Equal(electricity + 2, resources.Resources.electricity);
            Assert.Equal(environment - 1, resources.Resources.environment);
            Assert.Equal(safety + 3, resources.Resources.safety);
            Assert.Equal(industry + 3, resources.Scores.industry);
            Assert.Equal(education - 1, resources.Scores.education);
            // tb + twice and tb - once leave the trouble meter at 1.
            Assert.Equal(1, events.TroubleMeter);
        }

        [Fact]
        public void EventCommandsStartEachDisasterFestivalAndUpgradeAndResetThem()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var events = CityEventsManager.Instance;
            Console("event thunder");
            Assert.Contains(events.ThunderCraze, events.ActiveEvents);

            // The get ! commands start disasters, festivals and upgrades in bulk. Afterwards more
            // than half of the festivals are running and every Standard upgrade is active.
            var output = Console("get !disasters", "get !fest", "get !upgrades");
            Assert.True(events.Festivals.Count(events.ActiveEvents.Contains) > events.Festivals.Count / 2);
            var upgrades = UpgradeManager.Instance;
            // A perk upgrade replaces the one before it.
            Assert.All(upgrades.AllUpgrades.Where(u => u.UpgradeType == Enums.UpgradeType.Standard),
                u => Assert.Contains(u, upgrades.ActiveUpgrades));
            Assert.DoesNotContain("exception:", output);
            // The HUD shows them all.
            var panel = GameObject.Find("CityEventsPanel").GetComponent<CityEventsPanel>();
            int Shown(string row) => Player.Kit.Get<CityEventUI[]>(panel, row).Count(i => i.gameObject.activeSelf);
            var withIcon = events.ActiveEvents.Where(e => e.Icon != null).ToList();
            var disasters = withIcon.Count(e => e is CityEventSystem.BadConditions.Disasters.Disaster);
            Assert.Equal(disasters, Shown("disasterIcons"));
            Assert.Equal(upgrades.ActiveUpgrades.Count + withIcon.Count - disasters, Shown("icons"));

            // Resetting removes the disaster that event thunder started.
            Console("event reset");
            Assert.DoesNotContain(events.ThunderCraze, events.ActiveEvents);
        }

        [Fact]
        public void PickCommandsQueueTheirPicksAndGetClearsTheQueueFirst()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            // The first pick is shown at once, and the second waits in the panel's private _queue.
            var output = Console("getc quest", "getc upgrade") + Run("screen");
            Assert.Contains("CardPickPanel/Panel/Choice1", output);
            var queue = Player.Kit.Get<System.Collections.Generic.Queue<System.Action>>(CardPickPanel.Instance, "_queue");
            Assert.Single(queue);

            // get cardpick empties that queue.
            Console("get cardpick");
            Assert.Empty(queue);

            // get modes writes 1 to the edu and ind prefs, get alert brings the red alert count to
            // 1, and get alert limit sets the limit to 4.
            Console("get modes", "get alert", "get alert limit");
            Assert.Equal(1, PlayerPrefs.GetInt("edu"));
            Assert.Equal(1, PlayerPrefs.GetInt("ind"));
            Assert.Equal(1, AlertManager.Instance.RedAlertCount);
            Assert.Equal(4, AlertManager.Instance.RedAlertLimit);
        }

        [Fact]
        public void MapCommandsEnlargeTheMapAndSwitchItsState()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var map = MapManager.Instance;
            var size = map.GridMap.GetMapSize();
            // 2x2 grows the map size by (4, 4).
            Console("enlarge 2x2");
            Assert.Equal(size + new Vector2Int(4, 4), map.GridMap.GetMapSize());

            // Reads the private _activeState to see which state map_mode switched to. Each mode is
            // compared by reference with one of MapManager's state objects.
            GridState State() => Player.Kit.Get<GridState>(map, "_activeState");
            Console("map_mode build 2006");
            Assert.Same(map.BuildState, State());
            Console("map_mode road 2x1");
            Assert.Same(map.GroupBuildState, State());
            Console("map_mode destroy");
            Assert.Same(map.DestroyMapState, State());
            Console("map_mode default");
            Assert.Same(map.DefaultState, State());
            // map_mode build 1 is refused, so it shows in red in the history.
            var output = Console("map_mode build 1") + Run("key UIControls.Quote", "screen");
            Assert.Contains("<color=#FF0000>map_mode build 1</color>", History(output));
        }

        /// <summary>
        /// Tile step aimed at the tile's grid coordinate.
        /// </summary>
        private static string At(Tile tile) => $"tile {tile.Coordinate.x} {tile.Coordinate.y}";

        [Fact]
        public void MapModeBuildBuildsTheStructureWhereClickedOnAFreeTileOnly()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var map = MapManager.Instance;
            // First tile that has no structure and on which building is allowed.
            var tile = map.GridMap.GetAllTiles().First(t => t.GetStructure() == null && t.CanBuild());
            var output = Console("map_mode build 2006") + Run(At(tile));
            var built = tile.GetStructure();
            // The placed object is named after the structure DeckManager finds for 2006, with the
            // "(Clone)" suffix Unity adds on instantiation.
            Assert.Equal(DeckManager.Instance.FindStructure(2006).name + "(Clone)", built?.name);

            // On the tile it now fills nothing more is built.
            var count = map.PlacedBuildings.Count;
            // A second click leaves the same structure and the same placed-building count.
            output += Run(At(tile));
            Assert.Same(built, tile.GetStructure());
            Assert.Equal(count, map.PlacedBuildings.Count);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void MapModeDestroyRemovesAnyStructureAndLeavesAnEmptyTileAlone()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var map = MapManager.Instance.GridMap;
            // A road tile and an empty tile are both picked before anything is destroyed.
            var road = map.GetAllTiles().First(t => t.GetStructure() is GridSystem.Structures.Road);
            var empty = map.GetAllTiles().First(t => t.GetStructure() == null);
            // The console's destroy mode is left again, as its switch is kept for the session.
            var output = Console("map_mode destroy") + Run(At(road), "wait 2", At(empty), "wait 1") + Console("map_mode default");
            // The road is removed, and the empty tile stays empty without raising an exception.
            Assert.Null(road.GetStructure());
            Assert.Null(empty.GetStructure());
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void EnvironmentCommandsSendCarsWalkersAndARareWalkerAndPovRidesOne()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var environment = EnvironmentManager.Instance;
            var count = environment.GetAllActiveObjects().Count;
            // These commands add five active objects in all.
            var output = Console("car 2", "human 2", "easter", "path", "pov");
            Assert.DoesNotContain("exception:", output);
            Assert.Equal(count + 5, environment.GetAllActiveObjects().Count);
            // povCamera is read privately; after pov, its parent chain must hold an
            // EnvironmentObject.
            var pov = Player.Kit.Get<Camera>(CameraController.Instance, "povCamera");
            Assert.NotNull(pov.transform.parent.GetComponentInParent<Environment.EnvironmentObject>());
        }

        [Fact]
        public void GameCommandsReachTheSettingsTheTutorialTheCoinTheSaveAndTheScenes()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            // A volume of 50 is stored as 0.5, lang de gives German, and unlock e adds set E to
            // the run's active sets.
            Console("set volume 50", "lang de", "unlock e");
            Assert.Equal(0.5f, SoundManager.Instance.Volume);
            Assert.Equal(Enums.Language.German, SettingsManager.Instance.Language);
            Assert.Contains(Enums.CardSet.E, RunManager.Instance.ActiveSets);

            // English is set back. video makes the tutorial panel the active one, and its OK
            // button closes it again.
            Console("lang en", "video");
            Assert.Same(VideoTutorialPanel.Instance, UIManager.Instance.activePanel);
            Run("click Canvas/VideoTutorialPanel/Panel/OkButton", "wait 3");

            // While the coin panel waits for its click, its action is disabled.
            Console("flipcoin");
            Assert.False(CoinFlipPanel.Instance.ActionEnabled);
            Run("click CoinButton", "wait 3");

            Console("save");
            // save fills runData, and restart then clears it and returns to the main menu.
            Assert.NotNull(System.GameManager.Instance.GetSaveData().runData);
            // The run is dropped and scene 0, the menu, comes back.
            var output = Console("restart") + Run("wait 3", "screen");
            Assert.Null(System.GameManager.Instance.GetSaveData().runData);
            Assert.Contains("MainMenuManager/MainPanel/Panel/Title", output);

            // NewRun without its first three steps starts a run again from the menu, and quit then
            // ends the player.
            Run(PlayerHarness.NewRun.Skip(3).ToArray());
            Console("quit");
            Assert.True(PlayerHarness.Player.Ended);
        }
    }
}
