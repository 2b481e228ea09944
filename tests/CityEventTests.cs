/*
 * Drives a fresh run through PlayerHarness and checks the city-event system from outside: the
 * trouble meter's daily climb, its warnings and the disaster it ends in, a disaster's countdown
 * and payment panel, festivals leaving and rejoining the free pool, blockers, card cost changes,
 * and event state kept across a quit and restart. Each test first plays NewRun, then compares
 * CityEventsManager.Instance's live state with the text dumps that the "screen" step returns. The
 * restarting test reads the manager again afterwards, since the relaunched game has its own
 * instance.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using CityEventSystem.BadConditions.Troubles;
using CityEventSystem.Festivals;
using Classes;
using GridSystem;
using Managers;
using Player;
using Xunit;
using Random = UnityEngine.Random;

namespace Tests
{
    /// <summary>The trouble meter and troubles, disasters, festivals.</summary>
    public class CityEventTests
    {
        /// <summary>
        /// Step list that opens a new run; every test here plays it before anything else.
        /// </summary>
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>
        /// Path prefix of the HUD's event-icon rows as they appear in screen dumps; countdown
        /// checks append DisasterIcon/ or Icon/ and then the number.
        /// </summary>
        private const string Icons = "Canvas/PlayerUI/CityEventsPanel/";

        /// <summary>Ends the day by the HUD's button; the screen shows the new day's messages.</summary>
        private static string NextDay()
        {
            // The wait lets the previous day's end pass before the click, and Settle's output is
            // appended so the returned text also covers what follows the click, including the new
            // day's popups.
            return PlayerHarness.Continue(new[] { "wait 2", "click NextDayButton", "screen" }) + PlayerHarness.Settle();
        }

        [Fact]
        public void MeterRisesEachDayWarnsAndStartsATroubleThenADisaster()
        {
            // Seed 4 fixes which trouble is queued and which disaster the full meter starts, so
            // the day-by-day expectations below are repeatable.
            Random.InitState(4);
            var output = PlayerHarness.Play(NewRun);
            var events = CityEventsManager.Instance;
            // A new run has a meter of length 7 and announces the coming trouble on day 3.
            Assert.Equal((7, 3), (events.MeterLenght, events.TroubleDay));
            for (var day = 2; day <= 8; day++)
            {
                // Read before the day ends, so the trouble that is announced and then started can
                // be compared with the one that was queued.
                var trouble = events.NextTrouble;
                var screen = NextDay();
                output += screen;
                // The meter gains one per ended day: it reads 1 on day 2 and 6 on day 7. On day 8
                // it would reach MeterLenght (7), but it reads 0, and that is the day the disaster
                // starts.
                Assert.Equal(day == 8 ? 0 : day - 1, events.TroubleMeter);
                // On TroubleDay the panel warns ahead and names the queued trouble. On the next
                // day the trouble starts, and its own popup carries its name.
                if (day == 3)
                {
                    Assert.Contains("Header: Trouble Ahead", screen);
                    Assert.Contains(trouble.Name.ToString(), screen);
                }
                if (day == 4)
                {
                    Assert.Contains("WarningPopup(Clone)/Header: " + trouble.Name, screen);
                }
                if (day == 8)
                {
                    // Exactly one disaster is running once the meter has filled. Its popup and its
                    // HUD icon countdown are checked against the disaster's own values.
                    var disaster = Assert.Single(events.ActiveEvents.OfType<Disaster>());
                    Assert.Contains("WarningPopup(Clone)/Header: " + disaster.Name, screen);
                    Assert.Contains(Icons + "DisasterIcon/Countdown: " + disaster.Countdown, screen);
                }
            }
            // Checked over the joined text of all the days, so an exception logged on any one of
            // them fails the test.
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void DisasterCountsDownWithItsEffectAndEndsWhenPaidInItsPanel()
        {
            PlayerHarness.Play(NewRun);
            // The console starts Pipe Leak and adds officers before the screen is dumped; the
            // disaster opens with a countdown of 4.
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("event pipe", "add officer 2")
                .Append("screen").ToArray());
            var resources = ResourceManager.Instance;
            Assert.Contains("WarningPopup(Clone)/Header: Pipe Leak", output);
            Assert.Contains(Icons + "DisasterIcon/Countdown: 4", output);
            // Each ended day takes one water and lowers the countdown, from 4 to 3 and then from 3
            // to 2. Water is read again on each pass, so the drop is checked per day.
            foreach (var countdown in new[] { 3, 2 })
            {
                var water = resources.Resources.water;
                output = NextDay() + PlayerHarness.Continue(new[] { "screen" });
                Assert.Equal(water - 1, resources.Resources.water);
                Assert.Contains(Icons + "DisasterIcon/Countdown: " + countdown, output);
            }

            // Clicking the HUD icon opens the disaster's handle panel, which names Pipe Leak and
            // shows an officer option.
            output = PlayerHarness.Continue(new[] { "click CityEventsPanel/DisasterIcon", "screen" });
            Assert.Contains("DisasterHandlePanel/Panel/Header: Pipe Leak", output);
            Assert.Contains("DisasterHandlePanel/Panel/OfficerButton/Text: <sprite=7>1", output);
            // Paid with a resource of each kind; the HUD stays shown under the panel and shows it.
            var paid = resources.Resources - CityResources.One;
            output += PlayerHarness.Continue(new[] { "click ResourceButton", "wait 2", "screen" });
            // Paying ends the disaster and takes exactly CityResources.One off the totals. For
            // example, a water total of 5 becomes 4, and every other kind also drops by one.
            Assert.False(CityEventsManager.Instance.PipeLeak.Active);
            Assert.Equal(paid, resources.Resources);
            // Carriage returns are dropped so that the trailing \n anchors the whole number: a
            // value of 4 can't match a line reading 41.
            Assert.Contains($"WaterText: {paid.water}\n", output.Replace("\r", ""));
            Assert.Contains($"SafetyText: {paid.safety}\n", output.Replace("\r", ""));
            Assert.DoesNotContain("log: Coroutine", output);
            // Splitting at the first officer-button line drops the earlier text, which still lists
            // the icon. Nothing after that line may name it.
            Assert.DoesNotContain("DisasterIcon", output.Split("OfficerButton/Text")[1]);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void PickedFestivalRunsForItsCountdownAndReturnsToThePool()
        {
            PlayerHarness.Play(NewRun);
            var events = CityEventsManager.Instance;
            // The pick is offered again until it holds a festival that lasts some days.
            var lasting = events.Festivals.Where(f => Kit.Get<int>(f, "_defCountdown") > 1).ToList();
            var (output, choice) = ("", 0);
            // Makes up to 20 console picks. choice stays 0 until one of the three offered cards
            // names a lasting festival, because FirstOrDefault over Range(1, 3) gives 0 when none
            // matches.
            for (var i = 0; choice == 0 && i < 20; i++)
            {
                output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("event festival").Append("screen").ToArray());
                // The \n after the name means a line whose card name merely begins with a
                // festival's name doesn't count.
                choice = Enumerable.Range(1, 3).FirstOrDefault(c => lasting.Any(f => output.Contains($"Choice{c}/CardName: {f.Name}\n")));
            }

            output += PlayerHarness.Continue(new[] { "click Choice" + choice, "screen" });
            // Taking the choice starts exactly one festival, the one named on that card, and
            // removes it from the free pool.
            var festival = Assert.Single(events.ActiveEvents.OfType<Festival>());
            Assert.Contains($"Choice{choice}/CardName: {festival.Name}", output);
            Assert.DoesNotContain(events.GetData().freeFestivals, f => f.id == festival.Id);
            // Countdown is the number of day ends the festival lasts: with 3, it is still running
            // after the first two and gone after the third.
            var days = festival.Countdown;
            Assert.Contains(Icons + "Icon/Countdown: " + days, output);
            for (var day = 1; day < days; day++)
            {
                output = NextDay() + PlayerHarness.Continue(new[] { "screen" });
                Assert.Contains(festival, events.ActiveEvents);
            }

            // The day's own pick is left open: it could offer the festival again.
            output = PlayerHarness.Continue(new[] { "wait 2", "click NextDayButton" });
            // After its last day end the festival is inactive and back among freeFestivals.
            Assert.DoesNotContain(festival, events.ActiveEvents);
            Assert.Contains(events.GetData().freeFestivals, f => f.id == festival.Id);
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void EachBlockerCancelsTheNextTroubleOrDisasterStart()
        {
            PlayerHarness.Play(NewRun);
            var events = CityEventsManager.Instance;
            // Two blockers are stacked, and each start request uses up one. The trouble and the
            // first Pipe Leak are therefore both cancelled with a context message, and the third
            // request starts the disaster.
            events.AddBadConditionBlocker();
            events.AddBadConditionBlocker();
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("event trouble", "event pipe")
                .Append("screen").ToArray());
            Assert.Contains("Context: A trouble was blocked.", output);
            Assert.Contains("Context: A disaster was blocked.", output);
            Assert.False(events.PipeLeak.Active);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("event pipe"));
            Assert.True(events.PipeLeak.Active);
        }

        [Fact]
        public void CardEffectDisasterChangesCardsGainedWhileActiveAndUndoesItAtItsEnd()
        {
            PlayerHarness.Play(NewRun);
            var hand = HandManager.Instance;
            // Snapshot of each held card's cost before Inflation. The hand must already hold a
            // card with id 1001, or the First lookups below throw.
            var costs = hand.Hand.ToDictionary(c => c, c => c.GetCost());
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("event inflation", "draw 1001"));
            // A card gained while the disaster runs lands at the end of the hand, and the new 1001
            // must cost what the held 1001 costs now.
            var gained = hand.Hand.Last();
            Assert.Equal(1001, gained.GetId());
            Assert.Equal(gained.GetCost(), costs.Keys.First(c => c.GetId() == 1001).GetCost());
            // Every held BuildingCard costs one more; every other card is unchanged.
            Assert.All(costs, c => Assert.Equal(c.Value + (c.Key is BuildingCard ? 1 : 0), c.Key.GetCost()));

            // Resetting ends Inflation, and every cost returns to its snapshot value, the gained
            // card's included.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("event reset"));
            Assert.False(CityEventsManager.Instance.Inflation.Active);
            Assert.All(costs, c => Assert.Equal(c.Value, c.Key.GetCost()));
            Assert.Equal(costs.Keys.First(c => c.GetId() == 1001).GetCost(), gained.GetCost());
        }

        [Fact]
        public void OilSearchDayDealsOnceAcrossAReloadAndTourismDayCountsTourismQuests()
        {
            PlayerHarness.Play(NewRun);
            var events = CityEventsManager.Instance;
            // Counts the hand's cards with id 2043, the cards that starting OilSearchDay puts in
            // the hand.
            int Oil() => HandManager.Instance.Hand.Count(c => c.GetId() == 2043);
            // Started with 3 as the second argument; after a short wait the hand holds three such
            // cards.
            events.StartEvent(events.Festivals.OfType<OilSearchDay>().Single(), 3);
            PlayerHarness.Continue(new[] { "wait 1" });
            Assert.Equal(3, Oil());
            // The count after one day end is kept. After a quit, and a restart that clicks Play to
            // continue, the festival is still running and the hand holds the same number, so
            // nothing was dealt again on load.
            NextDay();
            var oil = Oil();
            PlayerHarness.Continue(new[] { "quit" });
            PlayerHarness.Continue(new[] { "click Play", "wait 3" }, restart: true);
            PlayerHarness.Settle();
            // The restarted game has its own manager, so it is read again.
            events = CityEventsManager.Instance;
            Assert.Contains(events.Festivals.OfType<OilSearchDay>().Single(), events.ActiveEvents);
            Assert.Equal(oil, Oil());

            // Card 4054 is drawn while TourismDay runs, and money is added to afford it. It is
            // placed on the first free area of size (1, 2).
            events.StartEvent(events.Festivals.OfType<TourismDay>().Single());
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 4054", "add money 10").Append("wait 1").ToArray());
            var at = MapManager.Instance.GridMap.GetFreeTileAreas(new UnityEngine.Vector2Int(1, 2)).First();
            var tourism = ResourceManager.Instance.Scores.tourism;
            PlayerHarness.Continue(new[] { PlayerHarness.Click(HandManager.Instance.Hand.Last()), $"tile {at.x} {at.y}" });
            // Tourism must rise by 4, written as 3 + 1, with TourismDay running.
            Assert.Equal(tourism + 3 + 1, ResourceManager.Instance.Scores.tourism);
        }

        [Fact]
        public void MarkedUpOnAnEmptyHandAndAFestivalRunningWhenItsSetIsUnlocked()
        {
            PlayerHarness.Play(NewRun);
            var events = CityEventsManager.Instance;
            // The MarkedUp instance is taken from the manager's _troubles list and written into
            // NextTrouble, so the following "event trouble" starts that trouble.
            var markedUp = Kit.Get<System.Collections.Generic.List<Trouble>>(events, "_troubles").OfType<MarkedUp>().Single();
            Kit.Set(events, "<NextTrouble>k__BackingField", markedUp);
            // The trouble starts on an emptied hand; its popup must still appear and no exception
            // be logged.
            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("discard all", "event trouble").Append("screen").ToArray());
            Assert.Contains("WarningPopup(Clone)/Header: " + markedUp.Name, output);
            Assert.DoesNotContain("exception:", output);

            // A festival of a set that is still locked, running when the set is unlocked.
            var festival = events.Festivals.First(f => f.Set == Enums.CardSet.E && !f.customEvent);
            // A non-custom festival of set E is started while E is still locked, and E is then
            // unlocked while the festival runs.
            events.StartEvent(festival, 2);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("unlock e"));
            // Unlocking doesn't put the running festival into the free pool. Ending it adds it
            // back exactly once, so Assert.Single also catches a duplicate entry.
            Assert.DoesNotContain(events.GetData().freeFestivals, f => f.id == festival.Id);
            events.EndEvent(festival);
            Assert.Single(events.GetData().freeFestivals, f => f.id == festival.Id);
        }
    }
}
