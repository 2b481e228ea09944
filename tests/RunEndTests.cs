using System.Linq;
using Classes;
using Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Red alerts and the loss, the max-day end, the results.</summary>
    public class RunEndTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        [Fact]
        public void RedAlertsUpToTheLimitEndTheRunWithItsScoresAndTheMenuShowsTheHighScore()
        {
            Random.InitState(7);
            var output = PlayerHarness.Play(NewRun) + PlayerHarness.Settle() + PlayerHarness.EndDay();
            var run = RunManager.Instance;
            var game = System.GameManager.Instance;
            Assert.Equal(2, run.ActiveTurn);
            Assert.NotNull(game.GetSaveData().runData);

            // A town that grew to 40 people on too little water, electricity and environment.
            var resources = ResourceManager.Instance;
            resources.AddPopulation(40);
            output += PlayerHarness.Settle();
            var r = resources.Resources;
            resources.SpendResource(new CityResources(r.water + 2, r.electricity + 2, r.environment + 2));
            var alerts = AlertManager.Instance;
            Assert.Equal(3, alerts.RedAlertLimit);
            Assert.Equal(3, alerts.RedAlertCount);

            var vote = run.Vote;
            var population = resources.Population;
            var total = resources.Resources.Total;
            Assert.True(total < 0);
            var xp = ProgressionManager.Instance.Xp;
            output += PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3", "screen" });
            Assert.DoesNotContain("exception:", output);

            // No new day: the run ended at the day's end with the panel's numbers.
            Assert.False(run.GameActive);
            Assert.Equal(2, run.ActiveTurn);
            var score = vote + population;
            Assert.Contains($"GameOverPanel/Panel/ScoreText: Total score: {score} / ", output);
            Assert.Contains($"Votes: {vote} / ", output);
            Assert.Contains($"<sprite=5> bonus: {population} / ", output);
            Assert.Contains("<sprite=0><sprite=3><sprite=2><sprite=1> bonus: 0", output);
            Assert.Contains("ReasonPanel/ReasonsText: -Water is below zero. / -Electricity is below zero. / " +
                            "-Environment is below zero.", output);
            Assert.Equal(xp + score, ProgressionManager.Instance.Xp);
            // Passing 30 xp unlocks the Fire Station card.
            Assert.Contains("UnlocksPanel/UnlocksParent/CardUnlockInfo(Clone)/Header: A Fire Station in the starting hand.", output);
            Assert.Contains("CardUnlockInfo(Clone)/Building/CardName: Fire Station", output);

            // The high score is kept, the run is not.
            var save = game.GetSaveData();
            Assert.Equal(score, save.highScore);
            Assert.Null(save.runData);
            Assert.Equal(xp + score, save.metaData.xp);

            // A message after the end still shows in the message area.
            output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("event trouble").Append("screen").ToArray());
            Assert.Contains("Canvas/MessagesParent/WarningPopup(Clone)/Header: ", output);

            output = PlayerHarness.Continue(new[] { "click MainMenu", "wait 3", "screen" });
            Assert.Contains($"HighScore: High score / {score}", output);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void AModeWithAMaxDayEndsThereWithoutFailing()
        {
            Random.InitState(5);
            var output = PlayerHarness.Play(NewRun) + PlayerHarness.Settle();
            var run = RunManager.Instance;
            Assert.True(RunManager.gameMode.maxDayActive);
            Assert.Equal(30, RunManager.gameMode.maxDay);
            // Quests left undone run out and light red alerts; slots won as the AllUnderControl
            // upgrade and the end-game win give them keep this town going to the last day.
            for (var i = 0; i < 10; i++)
            {
                AlertManager.Instance.GetRedAlertLimit();
            }

            for (var day = 1; day < 30; day++)
            {
                output += PlayerHarness.EndDay();
                Assert.True(day + 1 == run.ActiveTurn, $"day {run.ActiveTurn}, alerts {AlertManager.Instance.RedAlertCount}");
            }

            Assert.True(run.GameActive, $"alerts {AlertManager.Instance.RedAlertCount}");
            output += PlayerHarness.Continue(new[] { "key UIControls.Enter", "wait 3", "screen" });
            Assert.DoesNotContain("exception:", output);
            Assert.False(run.GameActive);
            Assert.Equal(30, run.ActiveTurn);
            Assert.Contains("GameOverPanel/Panel/ScoreText: Total score:", output);
            // Not a loss: no reasons are shown.
            Assert.DoesNotContain("ReasonsText", output);
            Assert.Null(System.GameManager.Instance.GetSaveData().runData);
        }
    }
}
