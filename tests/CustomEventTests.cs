/*
 * Tests here start a new run through PlayerHarness, put cards into the hand by typing console
 * commands, then play them by clicking their hand slots and check the ResourceManager, DeckManager
 * and HandManager singletons afterwards. Start has to come first in each test, since
 * PlayerHarness.Play empties the data folder and creates the player that InHand, Play and Build
 * then act on. Every step shares the one harness player, so each test's checks depend on the order
 * of its plays and day ends.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using GridSystem;
using Managers;
using Xunit;

namespace Tests
{
    /// <summary>Cards whose effects are the methods of Events.CustomEvents.</summary>
    public class CustomEventTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>A new run, then the lines typed in the developer console.</summary>
        private static void Start(params string[] console)
        {
            PlayerHarness.Play(NewRun);
            // The console lines run on the same player after the run has started, so the drawn
            // cards land in that run's hand.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole(console));
        }

        /// <summary>
        /// First throws when no card with the id is in hand; with duplicates, the earliest card in
        /// the hand is chosen.
        /// </summary>
        private static Card InHand(int id) => HandManager.Instance.Hand.First(c => c.GetId() == id);

        /// <summary>
        /// The click goes to the card's slot, and "wait 2" gives the effect time to finish before
        /// the caller reads the managers.
        /// </summary>
        private static string Play(int id) => PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(id)), "wait 2" });

        private static void Build(int id)
        {
            // This takes the first empty tile that allows building, so repeated builds fill new
            // tiles, and First throws once none are left.
            var tile = MapManager.Instance.GridMap.GetAllTiles().First(t => t.GetStructure() == null && t.CanBuild());
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(id)), $"tile {tile.Coordinate.x} {tile.Coordinate.y}" });
        }

        [Fact]
        public void ImportDrawnFromTheConsoleRaisesTheLowestResource()
        {
            // Spending one electricity makes it the lowest resource, so Import's raise lands on
            // electricity and shows in EleText.
            Start("draw 2510", "spend ele 1");
            var output = Play(2510) + PlayerHarness.Continue(new[] { "screen" });

            Assert.Contains("EleText: 4", output);
            Assert.DoesNotContain(HandManager.Instance.Hand, c => c.GetId() == 2510);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void PowerModeAndSorryClimateListenOnTheCustomEventsPrefabUntilTheDayEnds()
        {
            Start("draw 2500", "draw 4113", "draw 1001", "add money 10");
            var resources = ResourceManager.Instance;
            var house = ((BuildingCard)InHand(1001)).GetResource();
            Play(2500);
            Play(4113);

            // The first drop of money (the House's cost) gives industry and takes environment, once;
            // each building played gives electricity.
            var before = resources.Resources;
            Build(1001);
            // The first build gets the House's resources plus one electricity and minus one
            // environment, and industry becomes 1.
            Assert.Equal(before + house + CityResources.Electricity - CityResources.Environment, resources.Resources);
            Assert.Equal(1, resources.Scores.industry);
            before = resources.Resources;
            Build(1001);
            // The second build gives electricity only, and industry stays at 1.
            Assert.Equal(before + house + CityResources.Electricity, resources.Resources);
            Assert.Equal(1, resources.Scores.industry);

            PlayerHarness.EndDay();
            before = resources.Resources;
            Build(1001);
            // After the day ends, neither listener acts, so only the House's own resources are
            // added.
            Assert.Equal(before + house, resources.Resources);
        }

        [Fact]
        public void SetUnlocksAddTheSetsCardsToTheDeckOnce()
        {
            Start("draw 2525", "draw 2525", "draw 2527", "add money 10");
            var deck = DeckManager.Instance;
            var count = deck.CardCountInDeck;

            var output = Play(2525) + PlayerHarness.Continue(new[] { "screen" });
            // Five buildings and two actions of the set, and the School.
            Assert.Equal(count + 8, deck.CardCountInDeck);
            Assert.Equal(8, deck.Deck.Count(c => c.GetCardSet() == CardSet.E));
            Assert.Contains(deck.Deck, c => c.GetId() == 4010);
            Assert.Contains(CardSet.E, RunManager.Instance.ActiveSets);
            Assert.Contains("CardPickPanel/", output);
            // This takes the pick panel's first choice so the hand is active again before the next
            // play.
            PlayerHarness.Settle();

            count = deck.CardCountInDeck;
            // A second unlock of the same set adds no cards and opens no pick, so the hand is
            // still active.
            Play(2525);
            Assert.Equal(count, deck.CardCountInDeck);
            Assert.True(HandManager.Instance.Active);

            // The industry set adds an Oil Rig instead.
            Play(2527);
            Assert.Equal(8, deck.Deck.Count(c => c.GetCardSet() == CardSet.I));
            Assert.Contains(deck.Deck, c => c.GetId() == 4032);
        }

        [Fact]
        public void CostChangesCopyTheDearestCardAndLowerTheHandWithinZero()
        {
            Start("draw 2521", "draw 2506", "draw 2048", "add money 10");
            var hand = HandManager.Instance;

            // The copy of the dearest card costs one less; its cost never goes below 1.
            Play(2521);
            // The original card costs 6 and the copy costs 5.
            Assert.Equal(new[] { 6, 5 }, hand.Hand.Where(c => c.GetId() == 2048).Select(c => c.GetCost()));

            // Costs are recorded for every card except Sale, whose own drop shows in the money
            // check instead.
            var costs = hand.Hand.Where(c => c.GetId() != 2506).ToDictionary(c => c, c => c.GetCost());
            var money = ResourceManager.Instance.Money;
            Play(2506);
            // A card that costs 0 stays at 0 because of the Max.
            Assert.All(costs, p => Assert.Equal(System.Math.Max(0, p.Value - 1), p.Key.GetCost()));
            // Sale lowers its own cost too before it is paid.
            Assert.Equal(money - 1, ResourceManager.Instance.Money);
        }

        [Fact]
        public void ImportAndExportTradeResourcesAndPayEachDay()
        {
            Start("draw 2510", "draw 2511", "spend env 2", "add safety 4");
            var resources = ResourceManager.Instance;

            // Import raises the lowest resource by 2; Export spends 3 of the highest and pays 5.
            var before = resources.Resources;
            Play(2510);
            Assert.Equal(before + CityResources.Environment * 2, resources.Resources);
            before = resources.Resources;
            var money = resources.Money;
            Play(2511);
            Assert.Equal(before - CityResources.Safety * 3, resources.Resources);
            Assert.Equal(money + 5, resources.Money);

            // Each adds one money at every day start.
            PlayerHarness.EndDay();
            // The expected value assumes the day start sets money to MaxMoney, and then Import and
            // Export each add one.
            Assert.Equal(resources.MaxMoney + 2, resources.Money);
        }
    }
}
