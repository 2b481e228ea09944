/*
 * Plays cards from the hand through PlayerHarness clicks and "tile x y" commands. The tests check
 * placement on free, occupied and tree tiles, play requirements, action cards that need a discard,
 * destroy, copy or confirm step, roads, park bonuses, the gamepad bulldozer, quest countdowns, the
 * end-game building and a growing map. Console commands draw cards by id and add resources before
 * each play. InHand finds a card in the hand by id, and FreeArea finds building spots next to a
 * road or away from one. Results are read from ResourceManager, DeckManager, HandManager,
 * MapManager and the printed screen.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Classes;
using GridSystem;
using Managers;
using AnimScripts;
using Enums;
using GridSystem.Structures;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Cards played from the hand through the player.</summary>
    public class PlayCardTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        [Fact]
        public void BuildingCardIsPlacedOnAFreeTileAndRefusedOnAnOccupiedOne()
        {
            PlayerHarness.Play(NewRun);
            var map = MapManager.Instance.GridMap;
            // The first tile with no structure that CanBuild accepts; the same tile is used again
            // for the refused second House.
            var tile = map.GetAllTiles().First(t => t.GetStructure() == null && t.CanBuild());
            var at = $"tile {tile.Coordinate.x} {tile.Coordinate.y}";

            var hand = HandManager.Instance;
            // The first House in the hand; the click on slot #1 below must play this card, since
            // its cost, population and resources are what the asserts use.
            var house = (BuildingCard)hand.Hand.First(c => c.GetId() == 1001);
            var resources = ResourceManager.Instance;
            // Snapshot taken before the play, so each assert checks exactly the House's share.
            var (money, population, cityResources) = (resources.Money, resources.Population, resources.Resources);

            var output = PlayerHarness.Continue(new[] { "click HandParent/CardSlot(Clone)#1", at, "screen" });

            Assert.Equal("House(Clone)", tile.GetStructure()?.name);
            Assert.Equal(money - house.GetCost(), resources.Money);
            Assert.Equal(population + house.GetPopulation(), resources.Population);
            Assert.Equal(cityResources + house.GetResource(), resources.Resources);
            Assert.DoesNotContain(house, hand.Hand);
            // The HUD's population text follows the new total.
            Assert.Contains($"PopulationText: {resources.Population}/", output);
            Assert.DoesNotContain("exception:", output);

            // The other House on the same, now occupied, tile is refused and stays in the hand.
            var second = hand.Hand.First(c => c.GetId() == 1001);
            money = resources.Money;
            // The second House is aimed at the now occupied tile: it stays in the hand and no
            // money is spent.
            PlayerHarness.Continue(new[] { "click HandParent/CardSlot(Clone)#1", at });
            Assert.Contains(second, hand.Hand);
            Assert.Equal(money, resources.Money);

            // On a tree it is built over, for one environment more.
            var tree = map.GetAllTiles().First(t => t.GetStructure()?.name == "Tree(Clone)");
            cityResources = resources.Resources;
            PlayerHarness.Continue(new[] { PlayerHarness.Click(second), $"tile {tree.Coordinate.x} {tree.Coordinate.y}" });
            Assert.Equal("House(Clone)", tree.GetStructure()?.name);
            // Resources change by the House's own resource minus CityResources(0, 0, 1): the same
            // play gives one unit less in that third component than on a free tile.
            Assert.Equal(cityResources + house.GetResource() - new CityResources(0, 0, 1), resources.Resources);
        }

        [Fact]
        public void CardsWithAnUnmetPlayRequirementStayInTheHandAndPlayOnceItIsMet()
        {
            PlayerHarness.Play(NewRun);
            // Draws the five waiting cards, two Dams and a coin of money, and plays none of them
            // yet.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 4031", "draw 2429", "draw 2413", "draw 2409",
                "draw 2404", "draw 2420", "draw 2420", "add money 1"));
            var hand = HandManager.Instance;
            // Overtime before any card today, Patrol with no officer, Rebuild and Look Back with an
            // empty pile, Road Works before a building: each click is refused.
            var waiting = new[] { 4031, 2429, 2413, 2409, 2404 }.Select(InHand).ToList();
            foreach (var card in waiting)
            {
                var output = PlayerHarness.Continue(new[] { PlayerHarness.Click(card), "screen" });
                Assert.Contains(card, hand.Hand);
                // No DiscardButton appears, so a refused card does not start its choose-a-card
                // step either.
                Assert.DoesNotContain("DiscardButton", output);
            }

            // Dam takes water from 3 to 1, so the second Dam, which needs 2, stays. The played Dam
            // meets Overtime and Look Back; Rebuild still wants a building in the pile.
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(2420)) });
            var dam = InHand(2420);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(dam) });
            Assert.Contains(dam, hand.Hand);
            // The Dam is the card played today, which meets Overtime, and it is in the pile, which
            // meets Look Back. Patrol, Rebuild and Road Works still wait.
            Assert.True(waiting[0].Playable() && waiting[3].Playable());
            Assert.False(waiting[1].Playable() || waiting[2].Playable() || waiting[4].Playable());

            // A House placed and discarded meets Rebuild and Road Works; an officer meets Patrol.
            var tile = MapManager.Instance.GridMap.GetFreeTileAreas(Vector2Int.one).First();
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(1001)), $"tile {tile.x} {tile.y}" });
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add officer 1"));
            // Skips Overtime, which stays playable. Each of the other four is played in turn and
            // leaves the hand.
            foreach (var card in waiting.Skip(1))
            {
                PlayerHarness.Continue(new[] { PlayerHarness.Click(card), "wait 1" });
                Assert.DoesNotContain(card, hand.Hand);
            }

            // Patrol used the one officer added for it.
            Assert.Equal(0, ResourceManager.Instance.Officer);
            Assert.True(waiting[0].Playable());

            // A card dearer than the money there is is refused too.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 4013"));
            var pad = hand.Hand.First(c => c.GetId() == 4013);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(pad) });
            // MapManager stays inactive, so the too-dear card never starts a placement.
            Assert.False(MapManager.Instance.Active);
            Assert.Contains(pad, hand.Hand);
        }

        /// <summary>
        /// The first card in the hand with that id; First throws if there is none, which fails the
        /// test.
        /// </summary>
        private static Card InHand(int id) => HandManager.Instance.Hand.First(c => c.GetId() == id);

        [Fact]
        public void ActionCardsPlayOnceTheirDiscardDestroyCopyOrConfirmCostIsPaid()
        {
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 4031", "draw 4011", "draw 4051", "draw 1002",
                "add money 10"));
            var hand = HandManager.Instance;
            var deck = DeckManager.Instance;
            var resources = ResourceManager.Instance;
            var scores = resources.Scores;

            // Study Hard destroys the picked Well: it is in no pile afterwards.
            var well = InHand(2002);
            // Study Hard, then the Well as the picked card, then DestroyButton; the wait lets the
            // destroy finish.
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(4011)), PlayerHarness.Click(well), "click DestroyButton",
                "wait 2" });
            Assert.DoesNotContain(well, hand.Hand.Concat(deck.DiscardPile).Concat(deck.Deck));
            // Study Hard's effect is two education.
            Assert.Equal(scores.education + 2, resources.Scores.education);

            // Overtime, after another card today, waits for one picked card; then the House and
            // Overtime go to the discard pile.
            var (overtime, house) = (InHand(4031), InHand(1001));
            // Overtime now waits for a picked card, and its DiscardButton shows as refused ("x")
            // until one is chosen.
            var output = PlayerHarness.Continue(new[] { PlayerHarness.Click(overtime), "screen" });
            Assert.Contains("[Canvas/DiscardButton x]", output);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(house), "click DiscardButton" });
            Assert.Contains(house, deck.DiscardPile);
            Assert.Contains(overtime, deck.DiscardPile);
            // The discard also gives two industry.
            Assert.Equal(scores.industry + 2, resources.Scores.industry);

            // Tour copies a building card only: the Road is not taken, the Park is copied.
            var parks = hand.Hand.Count(c => c.GetId() == 2004);
            // Tour is clicked, then the Road, which is not taken, then the Park, which is;
            // DuplicateButton confirms the copy.
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(4051)), PlayerHarness.Click(InHand(3001)),
                PlayerHarness.Click(InHand(2004)), "click DuplicateButton" });
            Assert.Equal(parks + 1, hand.Hand.Count(c => c.GetId() == 2004));
            // The Road is still in the hand after the copy.
            Assert.Contains(InHand(3001), hand.Hand);

            // Rubble waits for the confirm button, then is destroyed as its DestroyType says.
            var rubble = InHand(1002);
            var money = resources.Money;
            output = PlayerHarness.Continue(new[] { PlayerHarness.Click(rubble), "screen" });
            // Rubble shows ConfirmButton and stays in the hand until the confirm.
            Assert.Contains("[Canvas/ConfirmButton]", output);
            Assert.Contains(rubble, hand.Hand);
            PlayerHarness.Continue(new[] { "click ConfirmButton", "wait 2" });
            // After the confirm Rubble is in neither the hand nor the pile, and one money is
            // spent.
            Assert.DoesNotContain(rubble, hand.Hand.Concat(deck.DiscardPile));
            Assert.Equal(money - 1, resources.Money);
        }

        /// <summary>The first free area of that size whose side touches a road, or touches none.</summary>
        private static Vector2Int FreeArea(int x, int y, bool besideARoad)
        {
            // Every tile of the x by y area must be on the map, empty and buildable. Only the
            // neighbours that GetTileAreaNeighbors returns for Direction.Down are checked for a
            // Road, and that result must equal besideARoad. For 1x1 just one tile is checked.
            var map = MapManager.Instance.GridMap;
            return map.GetAllTiles().Select(t => t.Coordinate).First(c =>
                GridMap.GetTileArea(c, x, y).All(a => map.GetTile(a) is { } tile && tile.GetStructure() == null
                                                       && tile.CanBuild())
                && GridMap.GetTileAreaNeighbors(c, x, y, Direction.Down)
                    .Any(n => map.GetTile(n)?.GetStructure() is Road) == besideARoad);
        }

        [Fact]
        public void RoadGoesOnlyBesideARoadSoTheWalkersOfEachHouseFindTheirWay()
        {
            PlayerHarness.Play(NewRun);
            var map = MapManager.Instance.GridMap;
            var road = InHand(3001);
            // One spot with no road next to it and one with a road next to it, for the refused and
            // the accepted Road.
            var (away, beside) = (FreeArea(1, 1, false), FreeArea(1, 1, true));
            PlayerHarness.Continue(new[] { PlayerHarness.Click(road), $"tile {away.x} {away.y}" });
            // The Road aimed away from any road leaves the tile empty and stays in the hand; the
            // same card is then built next to a road.
            Assert.Null(map.GetTile(away).GetStructure());
            Assert.Contains(road, HandManager.Instance.Hand);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(road), $"tile {beside.x} {beside.y}" });
            Assert.IsType<Road>(map.GetTile(beside).GetStructure());

            // A walker or a car comes with each 4 population and takes a path between two roads.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole(
                Enumerable.Repeat("draw 1001", 12).Append("add money 20").ToArray()));
            var output = "";
            foreach (var house in HandManager.Instance.Hand.Where(c => c.GetId() == 1001).ToList())
            {
                var at = map.GetAllTiles().First(t => t.GetStructure() == null && t.CanBuild()).Coordinate;
                output += PlayerHarness.Continue(new[] { PlayerHarness.Click(house), $"tile {at.x} {at.y}" });
                // Each played House goes to the discard pile.
                Assert.Contains(house, DeckManager.Instance.DiscardPile);
                // The level up at 20 population opens its pick.
                output += PlayerHarness.Settle();
            }

            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void RoadCardBuildsItsRectangleOfRoadsThatJoinTheirNeighbours()
        {
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 3003"));
            var map = MapManager.Instance.GridMap;
            // A 2x2 free area next to a road for the four-tile road card.
            var at = FreeArea(2, 2, true);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(3003)), $"tile {at.x} {at.y}" });

            var roads = GridMap.GetTileArea(at, 2, 2).Select(c => map.GetTile(c).GetStructure()).ToList();
            // Four separate Road objects, one per tile of the square, all in PlacedBuildings.
            Assert.Equal(4, roads.OfType<Road>().Distinct().Count());
            Assert.All(roads, road => Assert.Contains(road, MapManager.Instance.PlacedBuildings));
            // Each road of the square has at least its two neighbours in the square as arms.
            Assert.All(roads, road => Assert.True(new[] { "down", "left", "right", "up" }
                .Count(arm => Kit.Get<GameObject>(road, arm).activeSelf) >= 2));
        }

        [Fact]
        public void ParkSpreadsItsBonusAHouseOnItGainsPopulationAndDemolishingTheParkTakesTheBonusBack()
        {
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2038", "add money 5"));
            var mapManager = MapManager.Instance;
            var map = mapManager.GridMap;
            // Adding one to the corner of a free 3x3 area gives its centre, so every neighbour of
            // the Park is free.
            var at = map.GetFreeTileAreas(new Vector2Int(3, 3)).First() + Vector2Int.one;
            var resources = ResourceManager.Instance;

            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(2004)), $"tile {at.x} {at.y}" });
            var park = map.GetTile(at).GetStructure();
            var above = map.GetTile(at + new Vector2Int(0, 1));
            // Single also fails if the tile above has more than one bonus.
            Assert.Equal(TileBonusType.PositiveEnvironment, above.Bonuses.Single().Type);

            // A House of 2 people on a positive tile gains a quarter more, rounded up.
            var population = resources.Population;
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(1001)), $"tile {at.x + 1} {at.y}" });
            // Two people plus a quarter is 2.5, rounded up to 3.
            Assert.Equal(population + 3, resources.Population);

            // Card 2038 is played on the Park's tile, and the wait lets the demolition finish.
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(2038)), $"tile {at.x} {at.y}", "wait 3" });
            // The destroyed Unity object tests as false, and the tile, the bonus above and
            // PlacedBuildings all lose it.
            Assert.False(park);
            Assert.Null(map.GetTile(at).GetStructure());
            Assert.Empty(above.Bonuses);
            Assert.DoesNotContain(park, mapManager.PlacedBuildings);
            // The House keeps the 3 population it gained after the bonus is gone.
            Assert.Equal(population + 3, resources.Population);
        }

        [Fact]
        public void BulldozerOnTheGamepadKeepsItsTileWhenOnlyRoadsArePlaced()
        {
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 3003", "draw 2038"));
            var at = FreeArea(2, 2, true);
            // The gamepad key switches input to the gamepad after the roads are built.
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(3003)), $"tile {at.x} {at.y}", "key GamepadInputs.GamepadAnyKey" });
            var map = MapManager.Instance;
            // Where the gamepad cursor stands before the bulldozer is chosen.
            var start = map.GetActiveCoordinate();

            // The placed roads cannot be demolished, so the cursor has no building to go to.
            var output = PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(2038)),
                "key MapInputs.TileNavigation 1,0", "key MapInputs.TileNavigation 0,1" });
            Assert.DoesNotContain("exception:", output);
            // The navigation keys find no building to move to, so the cursor keeps its tile and no
            // exception is printed.
            Assert.Equal(start, map.GetActiveCoordinate());
        }

        [Fact]
        public void QuestCardCountsDownEachDayAndRaisesARedAlertWhenItRunsOut()
        {
            // A fixed seed keeps the days that follow the same on every run.
            Random.InitState(6);
            PlayerHarness.Play(NewRun);
            PlayerHarness.Settle();
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 4054"));
            var quest = (QuestCard)InHand(4054);
            var alerts = AlertManager.Instance.PermanentRedAlertCount;
            // Each EndDay lowers the countdown by one, down to 1, and raises no permanent alert.
            for (var countdown = quest.GetCountdown(); countdown > 1; countdown--)
            {
                PlayerHarness.EndDay();
                Assert.Equal(countdown - 1, quest.GetCountdown());
            }

            Assert.Equal(alerts, AlertManager.Instance.PermanentRedAlertCount);
            // The last EndDay runs the quest out; after the wait it has left the hand and added
            // one permanent red alert.
            PlayerHarness.EndDay();
            // The lock flies to the alerts for a while first.
            PlayerHarness.Continue(new[] { "wait 3" });
            Assert.DoesNotContain(quest, HandManager.Instance.Hand);
            Assert.Equal(alerts + 1, AlertManager.Instance.PermanentRedAlertCount);
        }

        [Fact]
        public void EndGameBuildingDealsItsActionCardsAndTheThirdOnePlayedWinsTheRun()
        {
            PlayerHarness.Play(NewRun);
            // As the last star quest does when it hands out the end-game building.
            RunManager.Instance.activeEndGameSet = Enums.CardSet.E;
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 4013", "add money 20"));
            var map = MapManager.Instance.GridMap;
            var at = map.GetFreeTileAreas(new Vector2Int(2, 2)).First();
            var education = ResourceManager.Instance.Scores.education;
            PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(4013)), $"tile {at.x} {at.y}" });
            // Placing the building puts three copies of card 4014 into the deck.
            Assert.Equal(3, DeckManager.Instance.Deck.Count(c => c.GetId() == 4014));
            // The level1 objects of the building's EndGameStructureHandler, read through Kit; each
            // launch must leave the first one active.
            var level1 = Kit.Get<GameObject[]>(map.GetTile(at).GetStructure().GetComponent<EndGameStructureHandler>(), "level1");

            // Draws once per card in the deck, so the three copies of 4014 reach the hand.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole(
                Enumerable.Repeat("draw", DeckManager.Instance.CardCountInDeck).ToArray()));
            var output = "";
            foreach (var launch in HandManager.Instance.Hand.Where(c => c.GetId() == 4014).ToList())
            {
                // The "edu" preference stays unset until the last launch has been played.
                Assert.False(PlayerPrefs.GetInt("edu") == 1);
                output = PlayerHarness.Continue(new[] { PlayerHarness.Click(launch), "wait 3", "screen" });
                Assert.True(level1[0].activeSelf);
            }

            Assert.Equal(3, RunManager.Instance.PlayedEndGameCard);
            // The expected education is the start plus 5 plus three times 3; starting from 0 that
            // is 14.
            Assert.Equal(education + 5 + 3 * 3, ResourceManager.Instance.Scores.education);
            Assert.Contains("Canvas/EndGameScreenPanel/Panel/Header: Lift Off", output);
            Assert.Equal(1, PlayerPrefs.GetInt("edu"));
            // Winning shows the end screen header, sets "edu" to 1 and unlocks the "ach16"
            // achievement.
            Assert.True(Steamworks.SteamUserStats.GetAchievement("ach16", out var rocket) && rocket);
        }

        [Fact]
        public void ExpandingDistrictGrowsOnEverySideOnceItsRuleShareOfTilesIsFilled()
        {
            // The mode opens once an industry end game is won.
            PlayerHarness.Play();
            PlayerPrefs.SetInt("ind", 1);
            // NewRun with "#2" changed to "#3" picks the third mode button, which the "ind" flag
            // opens after the restart.
            PlayerHarness.Continue(NewRun.Select(c => c.Replace("#2", "#3")).ToArray(), restart: true);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add money 50"));
            var mapManager = MapManager.Instance;
            var map = mapManager.GridMap;
            Assert.Equal(new Vector2Int(10, 10), map.GetMapSize());

            // Houses go on free tiles; the play that fills the 40th of 100 tiles grows the map.
            var filled = 0;
            // At most 60 Houses. The loop stops as soon as MapManager holds a new GridMap, because
            // the map has grown.
            for (var i = 0; i < 60 && mapManager.GridMap == map; i++)
            {
                // Counted before each play, so after the growing play this holds the count from
                // just before it.
                filled = map.GetAllTiles().Count(t => t.Filled);
                PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 1001"));
                var free = map.GetFreeTileAreas(Vector2Int.one).First();
                PlayerHarness.Continue(new[] { PlayerHarness.Click(InHand(1001)), $"tile {free.x} {free.y}" });
            }

            // 39 tiles were filled before the play that grew the map, and the map went from 10 to
            // 14 on each axis.
            Assert.Equal(39, filled);
            Assert.Equal(new Vector2Int(14, 14), mapManager.GridMap.GetMapSize());
        }
    }
}
