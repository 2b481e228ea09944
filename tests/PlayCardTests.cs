using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Classes;
using GridSystem;
using Managers;
using Xunit;

namespace Tests
{
    /// <summary>Issue 6: cards played from the hand through the player.</summary>
    public class PlayCardTests
    {
        private static readonly string[] NewRun =
        {
            "click Play", "click ButtonsParent/ModeButton(Clone)#2", "type TextField Springfield",
            "click PlayButton", "wait 3"
        };

        [Fact]
        public void BuildingCardIsPlacedOnAFreeTileAndRefusedOnAnOccupiedOne()
        {
            PlayerHarness.Play(NewRun);
            var map = MapManager.Instance.GridMap;
            var tile = map.GetAllTiles().First(t => t.GetStructure() == null && t.CanBuild());
            var at = $"tile {tile.Coordinate.x} {tile.Coordinate.y}";

            var hand = HandManager.Instance;
            var house = (BuildingCard)hand.Hand.First(c => c.GetId() == 1001);
            var resources = ResourceManager.Instance;
            var (money, population, cityResources) = (resources.Money, resources.Population, resources.Resources);

            var output = PlayerHarness.Continue(new[] { "click HandParent/CardSlot(Clone)#1", at, "screen" });

            Assert.Equal("House(Clone)", tile.GetStructure()?.name);
            Assert.Equal(money - house.GetCost(), resources.Money);
            Assert.Equal(population + house.GetPopulation(), resources.Population);
            Assert.Equal(cityResources + house.GetResource(), resources.Resources);
            Assert.DoesNotContain(house, hand.Hand);
            Assert.Contains($"PopulationText: {resources.Population}/", output);
            Assert.DoesNotContain("exception:", output);

            // The other House on the same, now occupied, tile is refused and stays in the hand.
            var second = hand.Hand.First(c => c.GetId() == 1001);
            money = resources.Money;
            PlayerHarness.Continue(new[] { "click HandParent/CardSlot(Clone)#1", at });
            Assert.Contains(second, hand.Hand);
            Assert.Equal(money, resources.Money);
        }

        [Fact]
        public void CardNeedingMoreOfOneResourceThanOwnedIsRefused()
        {
            PlayerHarness.Play(NewRun);
            var hand = HandManager.Instance;
            var house = hand.Hand.First(c => c.GetId() == 1001);
            var info = (ScriptableObjects.CardInfos.CardInfo)typeof(Card).GetField("cardInfo",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(house);
            var saved = info.playRequirements;
            // One more water than owned, none of the rest: CountOfResourceOwned is not met.
            info.playRequirements = new[]
            {
                new PlayRequirements
                {
                    type = Enums.PlayRequirementsType.CountOfResourceOwned,
                    resource = new CityResources(ResourceManager.Instance.Resources.water + 1)
                }
            };
            try
            {
                Assert.False(house.Playable());
                PlayerHarness.Continue(new[] { "click HandParent/CardSlot(Clone)#1" });
                Assert.False(MapManager.Instance.Active);
                Assert.Contains(house, hand.Hand);
            }
            finally
            {
                info.playRequirements = saved;
            }
        }
    }
}
