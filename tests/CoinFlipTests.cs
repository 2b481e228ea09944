/*
 * Plays coin-flip cards and reads the side that came up from the CoinButton line of a screen dump.
 * It then checks money, resources, where the card went, and that the hand is locked during the
 * flip and unlocked after it. Both tests repeat the play, up to a set number of attempts, until
 * the side they need has shown.
 */
using System.Linq;
using CardSystem;
using Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Coin-flip cards.</summary>
    public class CoinFlipTests
    {
        [Fact]
        public void CoinFlipCardRunsTheSideTheCoinShowsAndIsDestroyedOnTheSideItsDestroyTypeNames()
        {
            // Seed 3 makes the flips repeatable, and 20 money covers up to eight plays of card
            // 2600.
            Random.InitState(3);
            PlayerHarness.Play(PlayerHarness.NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add money 20"));
            var resources = ResourceManager.Instance;
            var sides = new System.Collections.Generic.HashSet<string>();
            // Stops once both sides have been seen, or after 8 plays.
            for (var i = 0; i < 8 && sides.Count < 2; i++)
            {
                PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2600"));
                var gamble = HandManager.Instance.Hand.First(c => c.GetId() == 2600);
                var (money, before) = (resources.Money, resources.Resources);
                var output = PlayerHarness.Continue(new[] { PlayerHarness.Click(gamble), "wait 1", "click CoinButton", "screen" });
                var side = output.Contains("CoinButton] Coin-Heads") ? "heads" : output.Contains("CoinButton] Coin-Tails") ? "tails" : null;
                Assert.NotNull(side);
                // The hand is inactive while the coin panel is up; once the wait lets the flip
                // finish, it is active again.
                Assert.False(HandManager.Instance.Active);
                PlayerHarness.Continue(new[] { "wait 3" });
                sides.Add(side);

                // Heads: 3 money and back to the discard pile; tails: a resource less and destroyed.
                Assert.Equal(side == "heads" ? money + 2 : money - 1, resources.Money);
                // Net money is +2 on heads and -1 on tails. The resource loss is summed over the
                // four kinds, so tails must cost exactly one unit of some kind and heads none.
                var lost = before - resources.Resources;
                Assert.Equal(side == "heads" ? 0 : 1, lost.water + lost.electricity + lost.environment + lost.safety);
                // On heads the card sits in the discard pile; on tails it is in neither the pile
                // nor the hand.
                Assert.Equal(side == "heads", DeckManager.Instance.DiscardPile.Contains(gamble));
                Assert.DoesNotContain(gamble, HandManager.Instance.Hand);
                Assert.True(HandManager.Instance.Active);
            }

            Assert.Equal(2, sides.Count);
        }

        [Fact]
        public void SpringCleanOnTailsDiscardsTheCardsThatAreNotQuestsAndKeepsTheQuest()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var output = "";
            // Redraws and replays up to 10 times until the coin shows tails.
            for (var i = 0; i < 10 && !output.Contains("CoinButton] Coin-Tails"); i++)
            {
                // The hand is emptied first and then holds 2102, 1001 and 2403 in that order, so
                // Last() is the played card, 2403.
                PlayerHarness.Continue(PlayerHarness.TypeInConsole("discard all", "draw 2102", "draw 1001", "draw 2403"));
                var springClean = HandManager.Instance.Hand.Last();
                output = PlayerHarness.Continue(new[] { PlayerHarness.Click(springClean), "wait 1", "click CoinButton", "screen", "wait 3" });
            }

            Assert.Contains("CoinButton] Coin-Tails", output);
            // After tails only 2102 remains: 1001 has left the hand, and so has the played card.
            Assert.Equal(new[] { 2102 }, HandManager.Instance.Hand.Select(c => c.GetId()));
            Assert.DoesNotContain("exception:", output);
        }
    }
}
