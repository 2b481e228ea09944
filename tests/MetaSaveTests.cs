/*
 * Checks the xp a run earns, the meta unlocks that xp opens, and how the save file carries both
 * across restarts. Tests either finish a run and read the xp from ProgressionManager, or write
 * AllData through SerializeManager to set the xp before a restart. After the restart the unlocks
 * are checked in the new run's hand, map, upgrade pools, festival pools and desk props. Other
 * tests damage the save file, or write a system save next to the player's save, to see which one
 * is read.
 */
using System.IO;
using System.Linq;
using CardSystem;
using CityEventSystem;
using Managers;
using SaveSystem;
using SaveSystem.DataTypes;
using Xunit;

namespace Tests
{
    /// <summary>XP and the meta unlocks, and the save file.</summary>
    public class MetaSaveTests
    {
        /// <summary>
        /// The full path of the save file that one test overwrites with garbage.
        /// </summary>
        private static string SaveFile => Path.Combine(TestSetup.DataPath, "saves", "save.stratera");

        /// <summary>Tutorials off first, so that no tutorial panel holds the day's end.</summary>
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        [Fact]
        public void ARunsScoreUnlocksInOrderAndTheNextRunAfterARestartStartsWithThem()
        {
            // Seed 3 fixes the run. 400 population and three alerts end it, and the wait after
            // Enter lets the game-over panel fill in.
            UnityEngine.Random.InitState(3);
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add pop 400", "get alert", "get alert", "get alert")
                .Append("wait 4").ToArray());
            PlayerHarness.Settle();
            var output = PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 13", "screen" });
            Assert.DoesNotContain("exception:", output);
            var xp = ProgressionManager.Instance.Xp;
            // The earned xp must fall between 400 and 449; the score text must show that same
            // value.
            Assert.InRange(xp, 400, 449);
            Assert.Contains($"ScoreText: Total score: {xp} /", output);
            // Each unlock up to Relief Fund shows once, in the order of its xp; the next is level 10.
            var headers = output.Split('\n').Where(l => l.Contains("UnlocksParent/") && l.Contains("/Header: "))
                .Select(l => l.Split("/Header: ")[1].Trim()).ToArray();
            // Nine unlock headers, in the order of their xp, each shown once.
            Assert.Equal(new[]
            {
                "A Fire Station in the starting hand.", "A plant on the desk.", "One more officer at the start.",
                "Clean Water in the upgrade picks.", "Rock Concert in the festival picks.", "Custom mode.",
                "Booster Pack in the upgrade picks.", "A city hall in the town centre.", "Relief Fund in the upgrade picks.",
            }, headers);
            Assert.Contains("IconUnlockInfo(Clone)#3/Desc: Custom", output);
            Assert.Contains("GameOverPanel/Panel/NextLevel: 10", output);

            PlayerHarness.Continue(new[] { "click GameOverPanel/Panel/MainMenu", "wait 3" });
            output = PlayerHarness.Continue(new[] { "click Play", "screen" }, restart: true);
            Assert.Equal(xp, ProgressionManager.Instance.Xp);
            // After the restart the xp is unchanged; mode button 5 is listed without the "x" mark
            // and button 6 with it.
            Assert.Contains("[MainMenuManager/StartGamePanel/Panel/ButtonsParent/ModeButton(Clone)#5]", output);
            Assert.Contains("ButtonsParent/ModeButton(Clone)#6 x]", output);

            output = PlayerHarness.Continue(NewRun.Skip(4).Append("screen").ToArray());
            Assert.Equal("Fire Station", HandManager.Instance.Hand.Last().GetName());
            Assert.Contains("Money/OfficerText: 1", output);
            // The map lines are joined with their "Map/" prefix cut off, so the "C" is searched
            // across the whole map text.
            Assert.Contains("C", output.Split('\n').Where(l => l.StartsWith("Map/")).Aggregate("", (a, l) => a + l[4..]));
            var props = Player.Kit.Get<UnityEngine.GameObject[]>(EnvironmentManager.Instance, "unlockProps");
            Assert.Equal(new[] { true, false, false }, props.Select(p => p.activeSelf));
            // Upgrade 16 and festival 31 must now be in the run's free pools.
            Assert.Contains(UpgradeManager.Instance.GetData().freeUpgrades, u => u.id == 16);
            Assert.Contains(CityEventsManager.Instance.GetData().freeFestivals, f => f.id == 31);
        }

        [Fact]
        public void SavedXpPastEveryUnlockPutsEachSetAUpgradeInTheRunsPoolAndShowsEachDeskProp()
        {
            PlayerHarness.Play();
            // 4200 xp written before the restart must put every set-A upgrade in the free pool and
            // show every desk prop.
            SerializeManager<AllData>.Save("save", new AllData { metaData = new MetaData { xp = 4200 } });
            PlayerHarness.Continue(NewRun, restart: true);
            var upgrades = UpgradeManager.Instance;
            Assert.All(upgrades.AllUpgrades.Where(u => u.Set == Enums.CardSet.A),
                u => Assert.Contains(upgrades.GetData().freeUpgrades, f => f.id == u.Id));
            var props = Player.Kit.Get<UnityEngine.GameObject[]>(EnvironmentManager.Instance, "unlockProps");
            Assert.All(props, p => Assert.True(p.activeSelf));
        }

        [Fact]
        public void ARunThatEndsAtTheLastUnlocksXpShowsAFullBar()
        {
            PlayerHarness.Play();
            SerializeManager<AllData>.Save("save", new AllData { metaData = new MetaData { xp = 4199 } });
            PlayerHarness.Continue(NewRun, restart: true);
            // Resources under zero score nothing, so the run adds no xp and the bar steps to 4200.
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("spend water 99")
                .Concat(new[] { "key MainInputs.Pause", "click AbandonRun", "wait 2", "screen" }).ToArray());
            Assert.Contains("GameOverPanel/Panel/ScoreText: Total score: 0 /", output);
            // The match is on a whole line after the split, so the progress bar must read exactly
            // 1.
            Assert.Contains("Canvas/GameOverPanel/Panel/ProgressBar: 1", output.Split('\n'));
        }

        [Fact]
        public void TheConsoleSaveBringsTheRunBackAndADamagedSaveStartsFresh()
        {
            UnityEngine.Random.InitState(2);
            // The console draws card 2038 and then saves; the hand is kept so it can be compared
            // after the restart.
            PlayerHarness.Play(NewRun.Concat(PlayerHarness.TypeInConsole("draw 2038", "save")).ToArray());
            var hand = HandManager.Instance.Hand.Select(c => c.GetName()).ToArray();

            var output = PlayerHarness.Continue(new[] { "click Play", "wait 3", "screen" }, restart: true);
            Assert.Contains("PlayerUI/TownName: Town", output);
            Assert.Contains("DemolitionCard(Clone)/NameText: Bulldozer", output);
            Assert.Equal(hand, HandManager.Instance.Hand.Select(c => c.GetName()));

            // Overwriting the save with text that cannot be read must land on a new game with no
            // exception and no run data.
            File.WriteAllText(SaveFile, "garbage");
            output = PlayerHarness.Continue(new[] { "click Play", "screen" }, restart: true);
            Assert.Contains("StartGamePanel/Panel/Title: New game", output);
            Assert.DoesNotContain("exception:", output);
            Assert.Null(System.GameManager.Instance.GetSaveData().runData);
        }

        [Fact]
        public void ASystemSaveIsReadInPlaceOfThePlayersAndSaveResetClearsTheXp()
        {
            PlayerHarness.Play();
            // The system save holds 250 xp and the player save holds 40; after the restart 250 is
            // the xp that gets read.
            SerializeManager<AllData>.SaveAsSystem("save", new AllData { metaData = new MetaData { xp = 250 } });
            SerializeManager<AllData>.Save("save", new AllData { metaData = new MetaData { xp = 40 } });
            var output = PlayerHarness.Continue(new[] { "click Play", "screen" }, restart: true);
            Assert.Equal(250, ProgressionManager.Instance.Xp);
            Assert.Contains("[MainMenuManager/StartGamePanel/Panel/ButtonsParent/ModeButton(Clone)#5]", output);

            // With the system folder deleted the player save is read again, and "save reset" then
            // sets the xp to 0 and clears the run data.
            Directory.Delete(Path.Combine(TestSetup.DataPath, "system"), true);
            PlayerHarness.Continue(NewRun, restart: true);
            Assert.Equal(40, ProgressionManager.Instance.Xp);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("save", "save reset"));
            Assert.Equal(0, ProgressionManager.Instance.Xp);
            var save = System.GameManager.Instance.GetSaveData();
            Assert.Null(save.runData);
            Assert.Equal(0, save.metaData.xp);
        }
    }
}
