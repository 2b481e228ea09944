/*
 * Plays short-mode runs, and one sandbox run, to check city level-ups driven by population, the
 * upgrades picked or gained, and the paid perk behind the mayor button. NewRun builds the menu
 * clicks that turn the tutorial off and start the mode of one button, then appends any extra
 * commands. ViewNamed finds the on-screen view showing a given card name, so that a test can click
 * that pick. Several tests call UpgradeManager.GainUpgrade directly instead of picking, then read
 * state from RunManager, HandManager, DeckManager and MayorPerkManager. Two tests restart the
 * program to see what comes back from the save.
 */
using System.Linq;
using Actions;
using CardSystem;
using Managers;
using PerkSystem;
using SaveSystem;
using SaveSystem.DataTypes;
using UI.UIPanels.UpgradePanel;
using Xunit;

namespace Tests
{
    /// <summary>The city level, upgrades and the mayor perks.</summary>
    public class LevelUpgradePerkTests
    {
        /// <summary>A new run in the mode of that button (2 short, 6 sandbox), then more commands.</summary>
        private static string[] NewRun(int modeButton, params string[] then)
        {
            // The tutorial is switched off before Play, so no tutorial panel stands in the way of
            // the commands. The town is named "Town", and "wait 3" lets the game scene load.
            return new[] { "click Settings", "set Tutorial off", "click Back", "click Play", $"click ButtonsParent/ModeButton(Clone)#{modeButton}", "type TextField Town",
                "click PlayButton", "wait 3" }.Concat(then).ToArray();
        }

        /// <summary>The path of the shown view whose CardName line has this name.</summary>
        private static string ViewNamed(string output, string name)
        {
            // Carriage returns are removed so that EndsWith matches on either line ending. First
            // throws if no view shows the name; the path before "/CardName" is what a click
            // command takes.
            return output.Replace("\r", "").Split('\n').First(l => l.EndsWith("/CardName: " + name))
                .Split("/CardName")[0];
        }

        [Fact]
        public void PopulationRaisesTheLevelAndThePickedUpgradeWorksFromTheNextDay()
        {
            // The seed makes the level-2 pick offer Capital City every time.
            UnityEngine.Random.InitState(12);
            PlayerHarness.Play(NewRun(2));
            // 25 population reaches level 2; before the pick, the money text reads 2/3.
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("add pop 25").Append("screen").ToArray());
            Assert.Contains("Level/LevelText: Lv. 2", output);
            Assert.Contains("Money/MoneyText: 2/3", output);

            // After Capital City the maximum money is 2 and the draw count is 2; the next EndDay
            // must take exactly 2 cards from the deck.
            output = PlayerHarness.Continue(new[] { "click " + ViewNamed(output, "Capital City"), "wait 1", "screen" });
            Assert.Contains(UpgradeManager.Instance.ActiveUpgrades, u => u is CapitalCity);
            Assert.Contains("Money/MoneyText: 2/2", output);
            Assert.Contains("Deck/DrawCardCountInfo: 2", output);
            var deck = DeckManager.Instance.Deck.Count;
            PlayerHarness.EndDay();
            Assert.Equal(deck - 2, DeckManager.Instance.Deck.Count);
        }

        [Fact]
        public void TheMayorButtonPaysAndRunsTheActivePerk()
        {
            // One press of the mayor button leaves money at 0 of 2 and adds exactly one card to
            // the hand.
            PlayerHarness.Play(NewRun(2));
            var hand = HandManager.Instance;
            var count = hand.CardCount;
            var output = PlayerHarness.Continue(new[] { "click MayorButton", "wait 1", "screen" });
            Assert.Contains("Money/MoneyText: 0/2", output);
            Assert.Equal(count + 1, hand.CardCount);
        }

        [Fact]
        public void SandboxRunAutosavedBySandboxSaverComesBackAfterARestart()
        {
            // Play with no commands opens the menu. The save with 800 xp is written before the
            // restart, so the menu reads that xp and mode button 6 can be used.
            PlayerHarness.Play();
            SerializeManager<AllData>.Save("save", new AllData { metaData = new MetaData { xp = 800 } });
            var output = PlayerHarness.Continue(NewRun(6, "click MayorButton", "wait 1", "screen"), restart: true);
            // In the sandbox the mayor button deals nothing straight to the hand; it puts a pick
            // on screen instead.
            Assert.Equal(0, HandManager.Instance.CardCount);

            // Escape closes the pick after Park is taken. The 61-second wait passes before the
            // restart that checks the run came back.
            PlayerHarness.Continue(new[]
                { "click " + ViewNamed(output, "Park"), "key MainInputs.Escape", "wait 61" });
            Assert.Equal(new[] { "Park" }, HandManager.Instance.Hand.Select(c => c.GetName()));

            // After the restart the mode is id 11, the hand still holds only Park, and the sandbox
            // perk is the active one.
            PlayerHarness.Continue(new[] { "click Play", "wait 3" }, restart: true);
            Assert.Equal(11, RunManager.gameMode.id);
            Assert.Equal(new[] { "Park" }, HandManager.Instance.Hand.Select(c => c.GetName()));
            Assert.Same(MayorPerkManager.Instance.SandboxPerk, MayorPerkManager.Instance.ActivePerk);
        }

        [Fact]
        public void LevelNeverLowersAndSeveralThresholdsAtOnceGiveOnePick()
        {
            // 50 population at once crosses more than one threshold but is met with a single
            // Choice1 click, and the level ends at 3.
            PlayerHarness.Play(NewRun(2));
            var levels = CityLevelManager.Instance;
            var resources = ResourceManager.Instance;
            resources.AddPopulation(50);
            PlayerHarness.Continue(new[] { "click Choice1", "wait 1" });
            Assert.Equal(3, levels.activeLevel);
            Assert.True(CardPickPanel.Instance.ActionEnabled);

            // Losing 40 and regaining 40 ends back at the same level, so the level stays 3 and the
            // pick panel is left as it was.
            resources.LosePopulation(40);
            resources.AddPopulation(40);
            Assert.Equal(3, levels.activeLevel);
            Assert.True(CardPickPanel.Instance.ActionEnabled);

            // Another 30 population reaches level 4, and ActionEnabled turns false.
            resources.AddPopulation(30);
            Assert.Equal(4, levels.activeLevel);
            Assert.False(CardPickPanel.Instance.ActionEnabled);
        }

        [Fact]
        public void APerkUpgradeReplacesTheHeldOneAndAnUpgradeIsHeldOnce()
        {
            PlayerHarness.Play(NewRun(2));
            var upgrades = UpgradeManager.Instance;
            var perks = MayorPerkManager.Instance;
            // Single throws unless the catalogue holds exactly one upgrade of that type.
            var capital = upgrades.AllUpgrades.OfType<CapitalCity>().Single();
            var roads = upgrades.AllUpgrades.OfType<PerkRoads>().Single();
            var support = upgrades.AllUpgrades.OfType<PerkResources>().Single();
            // Capital City is gained twice, yet the draw count is 2 and not 3, so the second gain
            // changes nothing.
            upgrades.GainUpgrade(capital);
            upgrades.GainUpgrade(capital);
            Assert.Equal(2, RunManager.Instance.CardDrawCount);

            upgrades.GainUpgrade(roads);
            PlayerHarness.Continue(new[] { "click MayorButton", "wait 1" });
            Assert.Equal("Country Road", HandManager.Instance.Hand.Last().GetName());

            // The support perk replaces the roads perk: the roads upgrade leaves the active list,
            // and the support perk becomes the active perk.
            upgrades.GainUpgrade(support);
            Assert.Equal(new CityUpgrade[] { capital, support }, upgrades.ActiveUpgrades);
            Assert.Same(perks.SupportPerk, perks.ActivePerk);
        }

        [Fact]
        public void BusyMayorLowersThePerkCostAndShortMoneyRunsNothing()
        {
            PlayerHarness.Play(NewRun(2));
            var hand = HandManager.Instance;
            UpgradeManager.Instance.GainUpgrade(UpgradeManager.Instance.AllUpgrades.OfType<BusyMayor>().Single());
            var count = hand.CardCount;
            // A click and the mayor key each run the perk at the lowered cost: money goes to 0 and
            // two cards come in. A third press with no money adds nothing.
            PlayerHarness.Continue(new[] { "click MayorButton", "wait 1", "key UIControls.MayorButton", "wait 1" });
            Assert.Equal(0, ResourceManager.Instance.Money);
            Assert.Equal(count + 2, hand.CardCount);

            PlayerHarness.Continue(new[] { "click MayorButton", "wait 1" });
            Assert.Equal(count + 2, hand.CardCount);
        }

        [Fact]
        public void PreparedStillLeavesAtItsBlockAfterAContinue()
        {
            PlayerHarness.Play(NewRun(2));
            // Prepared is gained, a day passes and the run is saved by quitting; after the restart
            // it must still be active.
            UpgradeManager.Instance.GainUpgrade(UpgradeManager.Instance.AllUpgrades.OfType<Prepared>().Single());
            PlayerHarness.EndDay();
            PlayerHarness.Continue(new[] { "quit" });
            PlayerHarness.Continue(new[] { "click Play", "wait 3" }, restart: true);
            PlayerHarness.Settle();
            Assert.Contains(UpgradeManager.Instance.ActiveUpgrades, u => u is Prepared);
            // The pipe event is blocked with the message shown, and the block uses Prepared up, so
            // it leaves the active upgrades.
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("event pipe").Append("screen").ToArray());
            Assert.Contains("Context: A disaster was blocked.", output);
            Assert.DoesNotContain(UpgradeManager.Instance.ActiveUpgrades, u => u is Prepared);
        }
    }
}
