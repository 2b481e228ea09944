/*
 * Drives runs through PlayerHarness commands and the in-game console, then checks the star quests
 * held by GoalManager, the rewards they give, and what unlocking a card set adds to the deck, the
 * event pools and the upgrade pools. Most tests seed UnityEngine.Random before PlayerHarness.Play
 * so that quest rolls repeat from run to run. Console sends its lines to the game console and
 * keeps playing the run that is already open. Some tests load a GoalData straight into GoalManager
 * to jump to a later star. One test quits and restarts the program to check the quest level read
 * back from the save.
 */
using System.Linq;
using CardSystem;
using CityEventSystem;
using CityEventSystem.CityGoals;
using Enums;
using Managers;
using SaveSystem.DataTypes;
using Xunit;
using Random = UnityEngine.Random;

namespace Tests
{
    /// <summary>Star quests, and card-set unlocks with their upkeep.</summary>
    public class GoalTests
    {
        /// <summary>
        /// Shared with the other test classes, so every test here starts its run with the same menu
        /// commands.
        /// </summary>
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>
        /// Reward cards are checked by id alone, so a duplicate in hand still counts once.
        /// </summary>
        private static bool InHand(int id) => HandManager.Instance.Hand.Any(c => c.GetId() == id);

        /// <summary>
        /// TypeInConsole turns the lines into console input, and Continue runs it in the open run;
        /// Play would start over instead.
        /// </summary>
        private static string Console(params string[] lines) =>
            PlayerHarness.Continue(PlayerHarness.TypeInConsole(lines));

        [Fact]
        public void AStarQuestStartsOnItsDayShowsOnTheHudAndRewardsItsStar()
        {
            // With this seed the quest rolls repeat, so the quest sequence below is the same on
            // every run.
            Random.InitState(4);
            PlayerHarness.Play(NewRun);
            var goals = GoalManager.Instance;
            // After the loop the turn is 9 and no quest is active yet; the next EndDay reaches
            // turn 10, where a star-1 quest must be active.
            while (RunManager.Instance.ActiveTurn < 9)
            {
                PlayerHarness.EndDay();
            }

            Assert.Null(goals.ActiveGoal);
            PlayerHarness.EndDay();
            Assert.Equal(1, goals.ActiveGoal.Star);

            // The New Quest card rerolls among the other star-1 quests: once, then until the
            // population one.
            for (var i = 0; i < 10 && (i == 0 || goals.ActiveGoal is not PopGoal); i++)
            {
                // Each pass gives 5 money, draws card 2503 and plays it by clicking the last card
                // in hand; the pass after the one that lands on the PopGoal is never run, and 10
                // passes is the cap.
                var before = goals.ActiveGoal;
                Console("add money 5", "draw 2503");
                PlayerHarness.Continue(new[] { PlayerHarness.Click(HandManager.Instance.Hand.Last()) });
                Assert.NotEqual(before.Id, goals.ActiveGoal.Id);
                Assert.Equal(1, goals.ActiveGoal.Star);
            }

            // Single throws unless exactly one line of the hovered screen mentions PointerInfoBox,
            // so a missing or doubled tooltip fails here.
            var hud = PlayerHarness.Continue(new[] { "hover Canvas/PlayerUI/StarsParent", "screen" })
                .Split('\n').Single(l => l.Contains("PointerInfoBox"));
            Assert.Contains("Reach 20 population.", hud);
            Assert.Contains("0/20", hud);

            // The reward card must not be held before the quest is met, or the check after the
            // population gain would prove nothing.
            Assert.False(InHand(2055));
            // The city's level-up may offer its pick first; the festival pick waits behind it.
            Console("add pop 20");
            Assert.True(InHand(2055));
            var output = "";
            // Up to 3 rounds, each taking a screen and then clicking Choice1; the loop stops once
            // the last screen showed a festival name in Choice1, and the assert after it fails if
            // all 3 rounds ran out without one.
            var festivals = CityEventsManager.Instance.Festivals;
            for (var i = 0; i < 3 && !festivals.Any(f => output.Contains("Choice1/CardName: " + f.Name)); i++)
            {
                output = PlayerHarness.Continue(new[] { "screen", "click Choice1" });
            }

            Assert.Contains(festivals, f => output.Contains("Choice1/CardName: " + f.Name));
            // Meeting the star-1 quest raises the goal level to 2 and starts a star-2 quest whose
            // description is already on screen.
            Assert.Equal(2, goals.CurrentLevel);
            Assert.Equal(2, goals.ActiveGoal.Star);
            Assert.Contains(goals.ActiveGoal.Description.ToString(), output);
        }

        [Fact]
        public void AStarQuestMetAtItsStartIsNamedInItsPopupBeforeTheNextQuest()
        {
            // 20 population from day 1: runs until one whose day-10 quest is the population one.
            var output = "";
            // Seed 1 always runs; each later seed runs only while the previous run ended below
            // level 2, up to seed 19. The 20 population is added on day 1, so the day-10 quest can
            // be met at the moment it starts.
            for (var seed = 1; seed < 20 && (seed == 1 || GoalManager.Instance.CurrentLevel < 2); seed++)
            {
                Random.InitState(seed);
                PlayerHarness.Play(NewRun);
                Console("add pop 20");
                PlayerHarness.Settle();
                while (RunManager.Instance.ActiveTurn < 9)
                {
                    PlayerHarness.EndDay();
                }

                output = PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3", "screen" });
            }

            // The substring skips the ten characters of "/Context: ", which leaves only each
            // popup's text.
            var popups = output.Split('\n').Where(l => l.Contains("StarPopupWithButton") && l.Contains("/Context: "))
                .Select(l => l.Substring(l.IndexOf("/Context: ") + 10).Trim());
            // Exactly two popups, in this order: the population quest that was met, then the quest
            // that follows it.
            Assert.Equal(new[] { "Reach 20 population.", GoalManager.Instance.ActiveGoal.Description.ToString() }, popups);
        }

        [Fact]
        public void UnlockingASetAddsItsCardsAndEventsAndQuestManagerChargesItsUpkeep()
        {
            // Three sets are unlocked through the console; Settle lets the game apply them before
            // anything is counted.
            Random.InitState(2);
            PlayerHarness.Play(NewRun);
            Console("unlock e", "unlock i", "unlock t");
            PlayerHarness.Settle();

            // Deck and hand together stand for every card the run owns, so a card already drawn
            // still counts.
            var deck = DeckManager.Instance.Deck.Concat(HandManager.Instance.Hand).ToList();
            Assert.Contains(deck, c => c.GetId() == 4010);
            Assert.Contains(deck, c => c.GetId() == 4032);
            Assert.True(deck.Count(c => c.GetCardSet() == CardSet.E) >= 8);
            var events = CityEventsManager.Instance;
            var pool = events.GetData().disasterPool.Select(d => d.id).ToList();
            Assert.Contains(events.Disasters.First(d => d.Set == CardSet.I).Id, pool);
            var festivals = events.GetData().freeFestivals.Select(d => d.id).ToList();
            Assert.Contains(events.Festivals.First(f => f.Set == CardSet.T).Id, festivals);
            var upgrades = UpgradeManager.Instance.GetData().freeUpgrades.Select(u => u.id).ToList();
            Assert.Contains(UpgradeManager.Instance.AllUpgrades.First(u => u.Set == CardSet.I).Id, upgrades);

            // Education: one a 10 population; industry: one a day; tourism: 6 a lasting disaster.
            var scores = ResourceManager.Instance.Scores;
            // 15 population holds one full 10, so education drops by 1 and not by 2.
            Console("add pop 15");
            PlayerHarness.EndDay();
            Console("event fire");
            var hud = PlayerHarness.Continue(new[] { "wait 3", "screen" });
            Assert.Contains($"EduText: {scores.education - 1}", hud);
            Assert.Contains($"IndText: {scores.industry - 1}", hud);
            Assert.Contains($"TourText: {scores.tourism - 6}", hud);
        }

        [Fact]
        public void StarFourWaitsForASetOnTheStarSixQuestAndStarFiveFixesTheEndGameSet()
        {
            PlayerHarness.Play(NewRun);
            var goals = GoalManager.Instance;
            // Loading level 4 with goal 401 and marking it done leaves the level at 4, while the
            // active quest is already the star-6 one.
            goals.Load(new GoalData { level = 4, id = 401 });
            goals.SetDone();
            Assert.Equal(4, goals.CurrentLevel);
            Assert.Equal(6, goals.ActiveGoal.Star);
            // Card 2038 is star 4's reward, and it must not come before a set is unlocked.
            Assert.False(InHand(2038));

            // The star-6 quest asks for a set; unlocking one gives star 4's reward.
            Console("unlock t");
            PlayerHarness.Settle();
            Assert.Equal(5, goals.CurrentLevel);
            Assert.True(InHand(2038));

            // Finishing the star-5 quest fixes the end-game set to the one unlocked set, T, and
            // deals an end-game building of that set.
            goals.SetDone();
            Assert.Equal(CardSet.T, RunManager.Instance.activeEndGameSet);
            Assert.Contains(HandManager.Instance.Hand,
                c => c.GetCardType() == CardType.EndGameBuilding && c.GetCardSet() == CardSet.T);
        }

        [Fact]
        public void TheSetQuestIsMetAtOnceWhenASetWasUnlockedBeforeIt()
        {
            // The set is unlocked before the set quest is loaded, so Load alone must raise the
            // level to 5 and give the reward, with no SetDone call.
            PlayerHarness.Play(NewRun);
            Console("unlock t");
            PlayerHarness.Settle();
            var goals = GoalManager.Instance;
            goals.Load(new GoalData { level = 4, id = 601 });
            Assert.Equal(5, goals.CurrentLevel);
            Assert.True(InHand(2038));
        }

        [Fact]
        public void AfterTheFifthStarASavedRunKeepsItsFinishedQuestDone()
        {
            // Goal 501 is loaded at level 5; unlocking T and adding 150 population meets it, and
            // the level becomes 6.
            Random.InitState(3);
            PlayerHarness.Play(NewRun);
            var goals = GoalManager.Instance;
            goals.Load(new GoalData { level = 5, id = 501 });
            // Star 5 gives an end-game building of an unlocked set.
            Console("unlock t", "add pop 150");
            PlayerHarness.Settle();
            Assert.Equal(6, goals.CurrentLevel);
            PlayerHarness.EndDay();

            // Loaded again, the met population quest is not started and met a second time.
            PlayerHarness.Continue(new[] { "quit" });
            // The restart reads the save. Turn 2 proves that the run came back, and level 6 rather
            // than 7 proves that the met quest was not met again.
            PlayerHarness.Continue(new[] { "click Play", "wait 3" }, restart: true);
            PlayerHarness.Settle();
            Assert.Equal(2, RunManager.Instance.ActiveTurn);
            Assert.Equal(6, GoalManager.Instance.CurrentLevel);
        }
    }
}
