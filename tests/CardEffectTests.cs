using System.Linq;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using Managers;
using Player;
using Xunit;

namespace Tests
{
    /// <summary>The effects of src/Events played from cards.</summary>
    public class CardEffectTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        private static Card InHand(int id) => HandManager.Instance.Hand.First(c => c.GetId() == id);

        private static string Play(int id)
        {
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw " + id));
            return PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(id)), "wait 2", "screen" });
        }

        [Fact]
        public void DrawnCardIsClickedAndItsEffectShows()
        {
            PlayerHarness.Play(NewRun);
            var houses = HandManager.Instance.Hand.Count(c => c.GetId() == 1001);

            // Dam: 2 water for 2 electricity; New House: a House more in the hand.
            var output = Play(2420);
            Assert.Contains("WaterText: 1\n", output.Replace("\r", ""));
            Assert.Contains("EleText: 5\n", output.Replace("\r", ""));
            output = Play(2407);
            Assert.Equal(houses + 1, HandManager.Instance.Hand.Count(c => c.GetId() == 1001));
            Assert.Equal(2, DeckManager.Instance.DiscardPile.Count);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void HandEffectsSpareStickyCardsAndTakeCardsBackFromTheDiscardPile()
        {
            UnityEngine.Random.InitState(2);
            PlayerHarness.Play(NewRun);
            var (hand, deck) = (HandManager.Instance, DeckManager.Instance);
            var sticky = hand.Hand[0];
            Kit.Set(sticky, "<Sticky>k__BackingField", true);

            // Clear Desk discards the hand and itself; the sticky card stays.
            Play(2401);
            Assert.Equal(new[] { sticky }, hand.Hand);
            Assert.Equal(5, deck.DiscardPile.Count);

            // Look Back takes two cards of the pile; Rebuild a building card.
            var discarded = deck.DiscardPile;
            Play(2409);
            Assert.Equal(2, discarded.Count(c => hand.Hand.Contains(c)));
            var buildings = deck.DiscardPile.Count(c => c is BuildingCard);
            Play(2413);
            Assert.Equal(buildings - 1, deck.DiscardPile.Count(c => c is BuildingCard));
            Assert.Equal(4, hand.Hand.Count);

            // Fresh Start destroys the rest of the hand, itself too; no card goes to the pile.
            var pile = deck.DiscardPile.Count;
            Play(2402);
            Assert.Equal(new[] { sticky }, hand.Hand);
            Assert.Equal(pile, deck.DiscardPile.Count);
        }

        [Fact]
        public void ResourceEffectsChangeEveryResourceAndTimedMaxMoneyRunsOut()
        {
            UnityEngine.Random.InitState(3);
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add money 10"));
            var resources = ResourceManager.Instance;
            var before = resources.Resources;

            Play(2426);
            Assert.Equal(before - CityResources.One, resources.Resources);
            Play(2427);
            Assert.Equal(before, resources.Resources);

            // Bribe lights a red alert of no type.
            Play(2435);
            Assert.Equal(1, AlertManager.Instance.PermanentRedAlertCount);

            // Loan: max money +1 for 3 days, gone at the end of the third. Power Line: 1
            // electricity at the next day's start only.
            var max = resources.MaxMoney;
            Play(2432);
            Play(2405);
            Assert.Equal(max + 1, resources.MaxMoney);
            var electricity = resources.Resources.electricity;
            PlayerHarness.EndDay();
            Assert.Equal(electricity + 1, resources.Resources.electricity);
            PlayerHarness.EndDay();
            Assert.Equal(electricity + 1, resources.Resources.electricity);
            Assert.Equal(max + 1, resources.MaxMoney);
            PlayerHarness.EndDay();
            Assert.Equal(max, resources.MaxMoney);
            Assert.Empty(resources.BonusMoneyCounter);
        }

        [Fact]
        public void CrisisCardsSwapAndRaiseCostsMoveTheMeterAndDoubleADisaster()
        {
            UnityEngine.Random.InitState(1);
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2402"));
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(2402)), "wait 2" });
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2427", "draw 3001"));
            var (year, road) = (InHand(2427), InHand(3001));

            // Mix-Up: one card takes the other's cost, the other its cost plus 1 (2 and 0 become
            // 0 and 3, or 1 and 2).
            Play(2203);
            Assert.Contains((year.GetCost(), road.GetCost()), new[] { (0, 3), (1, 2) });

            // Windfall draws a card and moves the meter up 2; Price Hike adds 2 to the costs of
            // the other cards and moves it down 1.
            var meter = CityEventsManager.Instance.TroubleMeter;
            Play(2205);
            Assert.Equal(3, HandManager.Instance.Hand.Count);
            Assert.Equal(meter + 2, CityEventsManager.Instance.TroubleMeter);
            var costs = HandManager.Instance.Hand.Sum(c => c.GetCost());
            Play(2204);
            Assert.Equal(costs + 2, HandManager.Instance.Hand.Sum(c => c.GetCost()));
            Assert.Equal(meter + 1, CityEventsManager.Instance.TroubleMeter);

            // Double Trouble starts a disaster when none runs, and doubles its countdown after.
            Play(2206);
            var disaster = CityEventsManager.Instance.ActiveEvents.OfType<Disaster>().Single();
            var countdown = disaster.Countdown;
            Play(2206);
            Assert.Equal(countdown * 2, disaster.Countdown);
        }
    }
}
