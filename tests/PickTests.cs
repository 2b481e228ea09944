/*
 * Drives CardPickPanel through PlayerHarness: the day 2 pick, picks over ref lists of festivals
 * and upgrades, picks after set unlocks, a card that needs education, and two picks queued at
 * once. A pick is read back from the "screen" lines under Choice, is taken with a "click ChoiceN"
 * and is followed by a wait. CardPickPanel.Instance.ActionEnabled is false while a pick is open
 * and true once none is. While a pick is open the hand and the next-day button wait.
 */
using System.Linq;
using CardSystem;
using CityEventSystem;
using Enums;
using Managers;
using UI.UIPanels.UpgradePanel;
using Xunit;

namespace Tests
{
    /// <summary>The pick panel offers a few choices, and a click takes one.</summary>
    public class PickTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>
        /// Prefix of the printed choice lines; the choices are numbered from 1, as in Choice1 to
        /// Choice3.
        /// </summary>
        private const string Choice = "Canvas/CardPickPanel/Panel/Choice";

        [Fact]
        public void DayTwoCardPickIsTakenByClickIntoTheHand()
        {
            PlayerHarness.Play(NewRun);
            var hand = HandManager.Instance;
            // Enter ends day 1, and the wait lets the day 2 pick show its three choices.
            var output = PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 1", "screen" });
            Assert.Equal(2, RunManager.Instance.ActiveTurn);
            foreach (var i in new[] { 1, 2, 3 })
            {
                Assert.Contains($"[{Choice}{i}]", output);
            }

            // The hand and the day's end wait for the pick.
            Assert.False(hand.Active);
            // The trailing " x" marks the next-day button as refused until the pick is taken.
            Assert.Contains("[Canvas/PlayerUI/Days/NextDayButton x]", output);
            // Reads the second choice's name from the printed screen so it can be compared with
            // the card that arrives in the hand.
            var name = output.Replace("\r", "").Split('\n')
                .First(l => l.StartsWith(Choice + "2/CardName: ")).Split(": ")[1];
            var count = hand.CardCount;

            output = PlayerHarness.Continue(new[] { "click Choice2", "wait 1", "screen" });
            // Exactly one card is added, and it is the one named by the clicked choice.
            Assert.Equal(count + 1, hand.CardCount);
            Assert.Equal(name, hand.Hand.Last().GetName());
            Assert.DoesNotContain("CardPickPanel", output);
            Assert.True(hand.Active);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void FestivalAndUpgradeRefPicksRemoveThePickedItem()
        {
            PlayerHarness.Play(NewRun);
            var events = CityEventsManager.Instance;
            // Only festivals that are not custom and not already running are offered.
            var festivals = events.Festivals.Where(f => !f.customEvent && !events.ActiveEvents.Contains(f)).ToList();
            // A copy is kept because GetPick gets the list by ref, and the picked festival is
            // taken out of that list, as the asserts below check.
            var offered = festivals.ToList();
            CardPickPanel.Instance.GetPick(ref festivals, false);
            // "screen" before the click captures the choices as offered; Choice2 is then
            // offered[1].
            var output = PlayerHarness.Continue(new[] { "screen", "click Choice2", "wait 1" });
            Assert.Contains($"{Choice}2/CardName: {offered[1].Name}", output);
            Assert.DoesNotContain(offered[1], festivals);
            Assert.Equal(offered.Count - 1, festivals.Count);
            // The picked festival also becomes an active city event.
            Assert.Contains(offered[1], events.ActiveEvents);

            var upgrades = UpgradeManager.Instance;
            // Set B upgrades form the second pool, and the first choice is taken from it.
            var free = upgrades.AllUpgrades.Where(u => u.Set == CardSet.B).ToList();
            var shown = free.ToList();
            CardPickPanel.Instance.GetPick(ref free, false);
            output += PlayerHarness.Continue(new[] { "screen", "click Choice1", "wait 1" });
            Assert.Contains($"{Choice}1/CardName: {shown[0].Name}", output);
            Assert.DoesNotContain(shown[0], free);
            Assert.Equal(shown.Count - 1, free.Count);
            Assert.Contains(shown[0], upgrades.ActiveUpgrades);
            // ActionEnabled is back on once no pick is open.
            Assert.True(CardPickPanel.Instance.ActionEnabled);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void SetUnlocksAndCardPicksNeverOfferTheEndGameCards()
        {
            // A fixed seed makes the offered choices the same on every run.
            UnityEngine.Random.InitState(1);
            PlayerHarness.Play(NewRun);
            var deck = DeckManager.Instance;
            var endGame = new[] { 4013, 4014, 4033, 4034, 4052, 4053 };
            // Unlocks three sets, then runs 13 rounds that each take the first choice. When no
            // pick is open after a round, ActionEnabled being true, "get cardpick" opens the next
            // one.
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("unlock e", "unlock i", "unlock t"));
            for (var i = 0; i < 13; i++)
            {
                output += PlayerHarness.Continue(new[] { "screen", "click Choice1", "wait 1" });
                if (CardPickPanel.Instance.ActionEnabled)
                {
                    PlayerHarness.Continue(PlayerHarness.TypeInConsole("get cardpick"));
                }
            }

            // Collects every choice name printed over all rounds; at least 30 names are needed for
            // the check to mean something.
            var shown = output.Replace("\r", "").Split('\n').Where(l => l.StartsWith(Choice) && l.Contains("/CardName: "))
                .Select(l => l.Split(": ")[1]).ToList();
            Assert.True(shown.Count > 30);
            // Names are compared through FindCardInfo, so a renamed end-game card still counts.
            Assert.DoesNotContain(shown, name => endGame.Any(id => deck.FindCardInfo(id).cardName.ToString() == name));
            // None of the six ids reached the deck, the discard pile or the hand either.
            Assert.DoesNotContain(deck.Deck.Concat(deck.DiscardPile).Concat(HandManager.Instance.Hand),
                c => endGame.Contains(c.GetId()));
        }

        [Fact]
        public void TradeSchoolIsInThePicksPoolOnlyOnceEducationIsUnlockedAndThenSpendsIt()
        {
            PlayerHarness.Play(NewRun);
            var deck = DeckManager.Instance;
            // The pool of the card picks: the active sets' cards.
            Assert.DoesNotContain(deck.FindCards(RunManager.Instance.ActiveSets), c => c.id == 2423);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("unlock e"));
            // Settle lets the unlock finish before the pool is read again.
            PlayerHarness.Settle();
            Assert.Contains(deck.FindCards(RunManager.Instance.ActiveSets), c => c.id == 2423);

            // Played with education 2 it leaves education 1 and lights no alert.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2423", "add edu 2", "add money 1"));
            var alerts = AlertManager.Instance.RedAlertCount;
            var school = HandManager.Instance.Hand.Last(c => c.GetId() == 2423);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(school), "wait 1" });
            // Education goes from 2 to 1, so the card spent one, and the red alert count is
            // unchanged.
            Assert.Equal(1, ResourceManager.Instance.Scores.education);
            Assert.Equal(alerts, AlertManager.Instance.RedAlertCount);
        }

        [Fact]
        public void PicksThatArriveTogetherAreShownOneAfterTheOther()
        {
            PlayerHarness.Play(NewRun);
            var deck = DeckManager.Instance;
            var hand = HandManager.Instance;
            // The first three non-sticky building cards are used so each can go straight into the
            // hand.
            var cards = deck.AllCards.Where(c => c.CardType() == CardType.Building && !c.sticky).Take(3).ToList();
            var quests = deck.questCardsPool.Take(3).ToList();
            // Both picks are queued before any screen is drawn.
            CardPickPanel.Instance.GetPick(cards);
            CardPickPanel.Instance.GetQuestPick(quests);

            // The card pick shows first; the quest pick waits until it is taken.
            var output = PlayerHarness.Continue(new[] { "screen" });
            Assert.Contains($"{Choice}1/CardName: {cards[0].cardName}", output);
            output = PlayerHarness.Continue(new[] { "click Choice1", "wait 1", "screen" });
            Assert.Equal(cards[0].id, hand.Hand.Last().GetId());
            Assert.Contains($"{Choice}3/CardName: {quests[2].cardName}", output);
            // The quest pick keeps ActionEnabled off until it is taken.
            Assert.False(CardPickPanel.Instance.ActionEnabled);

            // The quest goes into the hand and leaves the quest pool; then the panel closes.
            output += PlayerHarness.Continue(new[] { "click Choice3", "wait 1", "screen" });
            Assert.Equal(quests[2].id, hand.Hand.Last().GetId());
            // The picked quest card leaves questCardsPool.
            Assert.DoesNotContain(deck.questCardsPool, q => q.id == quests[2].id);
            Assert.True(CardPickPanel.Instance.ActionEnabled);
            Assert.True(hand.Active);
            Assert.DoesNotContain("exception:", output);
        }
    }
}
