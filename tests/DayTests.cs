/*
 * Ends days by Enter and by the NextDayButton, then checks the turn count, the cards the day's
 * draw sends to the hand or the discard pile, the cooldown between day ends, and that quitting and
 * clicking Play restores the saved day. DrawLog listens on the deck and records each draw's
 * additional flag. TakePick takes a day's card pick when one is offered. RunBytes serialises the
 * run's data so whole saves can be compared byte for byte.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CardSystem;
using CardSystem.Cards;
using GridSystem;
using Interfaces;
using Managers;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Ending the day, the day's draw, autosave and continue.</summary>
    public class DayTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        private const string NextDayButton = "Canvas/PlayerUI/Days/NextDayButton";

        /// <summary>
        /// Draw listener that only records, per draw, whether the draw was flagged as additional;
        /// the test that adds it removes it at the end.
        /// </summary>
        private class DrawLog : IDrawCardEvent
        {
            public readonly List<bool> Additional = new List<bool>();

            public void OnDrawCard(Card card, bool additional) => Additional.Add(additional);
        }

        /// <summary>Takes the day's pick, if one is offered, by clicking its first choice.</summary>
        private static string TakePick()
        {
            var screen = PlayerHarness.Continue(new[] { "screen" });
            // Clickable lines look like [path]. The first CardPickPanel entry that doesn't end in
            // " x]" is clicked with its brackets stripped; when there is none, the screen is
            // returned as it is.
            var choice = screen.Replace("\r", "").Split('\n')
                .FirstOrDefault(l => l.StartsWith("[") && l.Contains("CardPickPanel/") && !l.EndsWith(" x]"));
            return choice == null ? screen : screen + PlayerHarness.Continue(new[] { "click " + choice.Trim('[', ']') });
        }

        private static byte[] RunBytes()
        {
            // Loading shuffles each card back into the deck (DeckManager.AddCardToDeck), so only the
            // deck's contents are compared, not its order.
            var data = RunManager.Instance.GetData();
            data.deckData.deck = data.deckData.deck.OrderBy(c => c.id).ToList();
            using var stream = new MemoryStream();
            // The BinaryFormatter output is compared byte for byte, so every serialised field must
            // match, not just the ones the tests read.
            new BinaryFormatter().Serialize(stream, data);
            return stream.ToArray();
        }

        [Fact]
        public void EnterAndTheNextDayButtonEndTheDayOncePerCooldown()
        {
            var output = PlayerHarness.Play(NewRun);
            var run = RunManager.Instance;
            var deck = DeckManager.Instance;
            Assert.Equal(1, run.ActiveTurn);

            // One extra card a day, as CapitalCity or BuildingFrenzy would give.
            run.ChangeDrawCountBy(1);
            // The listener is added after the draw count is raised, so only day-end draws are
            // logged.
            var draws = new DrawLog();
            deck.AddDrawCardListener(draws);
            var deckCount = deck.CardCountInDeck;
            var handCount = HandManager.Instance.CardCount;

            output += PlayerHarness.Continue(new[] { "key UIControls.Enter" });
            Assert.Equal(2, run.ActiveTurn);
            Assert.Equal(run.CardDrawCount, draws.Additional.Count);
            // Every draw of the day is logged, and only the last is additional: with a
            // CardDrawCount of 3 the log reads false, false, true.
            Assert.Equal(Enumerable.Repeat(false, run.CardDrawCount - 1).Append(true), draws.Additional);
            Assert.Equal(deckCount - run.CardDrawCount, deck.CardCountInDeck);
            // Checked with >=, so cards the hand gains beyond the draw don't fail the test.
            Assert.True(HandManager.Instance.CardCount >= handCount + run.CardDrawCount);

            // A second request inside the 2.5 s cooldown is ignored, even from an active button.
            output += TakePick();
            Assert.Contains("PlayerUI/Days/TurnText: 2", output);
            Assert.True(global::Player.Player.Find(NextDayButton).GetComponent<Button>().interactable);
            output += PlayerHarness.Continue(new[] { "click NextDayButton" });
            Assert.Equal(2, run.ActiveTurn);

            // After the wait the click goes through: the turn reaches 3, and a second day's worth
            // of draws is logged.
            output += PlayerHarness.Continue(new[] { "wait 3", "click NextDayButton", "screen" });
            Assert.Equal(3, run.ActiveTurn);
            Assert.Contains("PlayerUI/Days/TurnText: 3", output);
            Assert.Equal(2 * run.CardDrawCount, draws.Additional.Count);
            Assert.DoesNotContain("exception:", output);
            deck.RemoveDrawCardListener(draws);
        }

        [Fact]
        public void TheDaysDrawKeepsTheHandLimitSoAContinuedRunHasTheSameCards()
        {
            PlayerHarness.Play(NewRun);
            // Five extra 1001 cards bring the hand to 10.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole(Enumerable.Repeat("draw 1001", 5).ToArray()));
            Assert.Equal(10, HandManager.Instance.CardCount);
            var pile = DeckManager.Instance.CardCountInPile;

            // Over the limit of 10 the day's draw goes to the discard pile.
            PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3" });
            Assert.Equal(2, RunManager.Instance.ActiveTurn);
            Assert.Equal(10, HandManager.Instance.CardCount);
            // The hand stays at 10, and every drawn card lands in the pile.
            Assert.Equal(pile + RunManager.Instance.CardDrawCount, DeckManager.Instance.CardCountInPile);
            var hand = HandManager.Instance.Hand.Select(c => c.GetId()).ToList();
            var deck = DeckManager.Instance.CardCountInDeck;

            // The run was saved while the cards over the limit were still moving to the pile.
            PlayerHarness.Continue(new[] { "quit" });
            // restart: true relaunches the game and Play continues the saved run. The hand, deck
            // and pile come back as they were after the day's draw.
            PlayerHarness.Continue(new[] { "click Play", "wait 3" }, restart: true);
            Assert.Equal(hand, HandManager.Instance.Hand.Select(c => c.GetId()));
            Assert.Equal(deck, DeckManager.Instance.CardCountInDeck);
            Assert.Equal(pile + RunManager.Instance.CardDrawCount, DeckManager.Instance.CardCountInPile);
        }

        [Fact]
        public void AfterARestartPlayContinuesTheSavedDay()
        {
            var output = PlayerHarness.Play(NewRun);
            output += PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3" });
            output += TakePick();
            output += PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3" });
            Assert.Equal(3, RunManager.Instance.ActiveTurn);

            // The save is the state at the start of day 3, before its pick is taken.
            var saved = RunBytes();
            var hand = HandManager.Instance.Hand.Select(c => c.GetId()).ToList();
            var deck = DeckManager.Instance.CardCountInDeck;
            var resources = ResourceManager.Instance.Resources.GetAsList();
            var tiles = MapManager.Instance.GridMap.GetAllTiles().Count(t => t.Filled);
            // The money line of this screen is looked for again in the continued run's output.
            var savedScreen = PlayerHarness.Continue(new[] { "screen", "quit" });

            output += PlayerHarness.Continue(new[] { "click Play", "wait 3", "screen" }, restart: true);
            Assert.Equal(3, RunManager.Instance.ActiveTurn);
            Assert.Contains("PlayerUI/Days/TurnText: 3", output);
            Assert.Equal(hand, HandManager.Instance.Hand.Select(c => c.GetId()));
            Assert.Equal(deck, DeckManager.Instance.CardCountInDeck);
            Assert.Equal(resources, ResourceManager.Instance.Resources.GetAsList());
            Assert.Equal(tiles, MapManager.Instance.GridMap.GetAllTiles().Count(t => t.Filled));
            // Every subsystem's data (map, deck, hand, resources, alerts, events, upgrades, goals).
            Assert.Equal(saved, RunBytes());
            // The money line from before the quit must appear unchanged after the restart.
            Assert.Contains(savedScreen.Replace("\r", "").Split('\n').First(l => l.Contains("MoneyText")), output);
            Assert.DoesNotContain("exception:", output);
        }
    }
}
