using System.Linq;
using CardSystem;
using GridSystem;
using Managers;
using Xunit;

namespace Tests
{
    /// <summary>The start button builds the game scene and a fresh run's day 1.</summary>
    public class GameStartTests
    {
        [Fact]
        public void StartButtonBuildsTheGameSceneOnDayOneOfAFreshRun()
        {
            var output = PlayerHarness.Play("click Play", "click ButtonsParent/ModeButton(Clone)#2",
                "type TextField Springfield Heights Garden Town", "click PlayButton", "wait 3", "screen");

            var mode = RunManager.gameMode;
            Assert.Equal(1, mode.id);
            Assert.Equal(1, RunManager.Instance.ActiveTurn);
            Assert.Contains("PlayerUI/TownName: Springfield Heights \n", output.Replace("\r", ""));
            Assert.Contains("PlayerUI/Days/TurnText: 1", output);
            Assert.DoesNotContain("exception:", output);

            // OnDataNull: the mode's starting resources, officers and money.
            var resources = ResourceManager.Instance;
            Assert.Equal(mode.resourceRules.startingResources.Total, resources.Resources.Total);
            Assert.Equal(mode.resourceRules.startingOfficer, resources.Officer);
            Assert.Contains($"MoneyText: {resources.Money}/{mode.resourceRules.startingMaxMoney}", output);

            // The map takes the mode's size and the generating rules' structures.
            var grid = MapManager.Instance.GridMap;
            Assert.Equal(mode.mapRule.startingSize, grid.GetMapSize());
            Assert.Contains(grid.GetAllTiles(), t => t.Filled);
            // The generator's search for free areas finds every free tile.
            Assert.Equal(grid.GetAllTiles().Count(t => !t.Filled), grid.GetFreeTileAreas(UnityEngine.Vector2Int.one).Count);

            // The hand is dealt by HandStartRule and the deck holds the starting deck.
            Assert.Equal(new[] { 1001, 1001, 2002, 2004, 3001 },
                HandManager.Instance.Hand.Select(c => c.GetId()).OrderBy(id => id));
            Assert.Equal(15, DeckManager.Instance.CardCountInDeck);
            Assert.Contains("BuildingCard(Clone)/NameText: House", output);
            Assert.Contains("RoadCard(Clone)/CostText: $0", output);
        }
    }
}
