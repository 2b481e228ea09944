/*
 * Drives the game with PlayerHarness command scripts and checks three things: the screen text, the
 * "submit1" PlayerPrefs value and the Steam achievement flags. EndRunWithAScore sets that pref
 * before it restarts a run, adds 40 population through the console and ends the day, so every
 * board test compares a score of 40 with the value it passed in. MenuBoard continues from whatever
 * screen is current, so each test calls it after EndRunWithAScore. Achieved reads the flags
 * through SteamUserStats rather than from the screen.
 */
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The leaderboards and achievements, kept by the Steam stand-in.</summary>
    public class SteamTests
    {
        // A Short run (mode 1, the second tab) that ends at the first day's end with a score of 40;
        // returns the results screen.
        private static string EndRunWithAScore(int submitted = 0)
        {
            PlayerHarness.Play();
            // The pref is written before the run starts. With the default 0 the results screen
            // offers the 40 for submitting; with 500 it does not.
            PlayerPrefs.SetInt("submit1", submitted);
            PlayerHarness.Continue(PlayerHarness.NewRun, restart: true);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add pop 40", "spend water 100"));
            PlayerHarness.Settle();
            PlayerHarness.EndDay();
            return PlayerHarness.Continue(new[] { "wait 3", "screen" });
        }

        // Back to the menu, and the Short tab of its leaderboard.
        private static string MenuBoard()
        {
            return PlayerHarness.Continue(new[]
                { "click MainMenu", "wait 3", "click Leaderboard", "click LeaderboardPanel/Panel/Buttons#2", "screen" });
        }

        private static bool Achieved(string name)
        {
            SteamUserStats.GetAchievement(name, out var achieved);
            return achieved;
        }

        [Fact]
        public void ASubmittedScoreTopsTheBoardAtTheRunsEndAndInTheMenu()
        {
            Assert.Contains("ScoreSubmitPanel/SubmitHighScore: 40", EndRunWithAScore());
            var output = PlayerHarness.Continue(new[]
            {
                "click SubmitButton", "wait 1", "click GameOverPanel/Panel/Leaderboard",
                "click Canvas/LeaderboardPanel/Panel/Buttons#2", "screen"
            });
            // Submitting overwrites the seeded 0 with the submitted 40.
            Assert.Equal(40, PlayerPrefs.GetInt("submit1"));
            Assert.Contains("LeaderboardPanel/Panel/UsersParent/UserPanel(Clone)/Rank: #1", output);
            Assert.Contains("UserPanel(Clone)/Name: Player", output);
            Assert.Contains("UserPanel(Clone)/Score: 40", output);

            output = MenuBoard();
            Assert.Contains("MainMenuManager/LeaderboardPanel/Panel/ActiveUserPanel/ActiveUser/Rank: #1", output);
            Assert.Contains("ActiveUser/Score: 40", output);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void AScoreNotAboveTheLastSubmittedIsNotOfferedAndTheOwnRowFallsBackToIt()
        {
            var output = EndRunWithAScore(500);
            Assert.Contains("GameOverPanel/Panel/ScoreText: Total score: 40", output);
            Assert.DoesNotContain("SubmitButton", output);

            output = MenuBoard();
            // When nothing is submitted the board lists no user rows. The player's own row then
            // shows the seeded 500 rather than the run's 40.
            Assert.DoesNotContain("UserPanel(Clone)/Rank", output);
            Assert.Contains("ActiveUserPanel/ActiveUser/Score: 500", output);
        }

        [Fact]
        public void TheMayorButtonAndTwoHundredPeopleUnlockTheirAchievementsAndTheConsoleClearsThem()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            PlayerHarness.Continue(new[] { "click MayorButton", "wait 1" });
            Assert.True(Achieved("ach1"));
            // The mayor click alone leaves ach2 locked, so the 200-population step below is what
            // unlocks it.
            Assert.False(Achieved("ach2"));

            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add pop 200"));
            Assert.True(Achieved("ach2"));

            // After "ach clear", both flags read false.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("ach clear"));
            Assert.False(Achieved("ach1") || Achieved("ach2"));
        }
    }
}
