/*
 * Each test starts a run with PlayerHarness.Play and drives it with scripted lines passed to
 * PlayerHarness.Continue, such as typed console commands, clicks, tile picks and waits in seconds.
 * It then checks what the environment, map and sound managers hold. Private fields are read by
 * name through Kit.Get. The text that Continue returns is searched for "exception:" to catch
 * errors raised during those frames. The car test seeds Random first so that its path and cars
 * come out the same.
 */
using System.Collections.Generic;
using System.Linq;
using AnimScripts;
using Enums;
using Environment;
using GridSystem;
using GridSystem.TileBonuses;
using Managers;
using Player;
using Props;
using SaveSystem;
using SaveSystem.DataTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Walkers, cars, the bus, desk props, pop faces and the city's sounds.</summary>
    public class AmbienceTests
    {
        private static readonly string[] NewRun = PlayerHarness.NewRun;

        /// <summary>
        /// Returns a list made at the time of the call, in the manager's order, so later checks
        /// look at the same objects and the saved positions line up by index.
        /// </summary>
        private static List<T> Active<T>() where T : EnvironmentObject =>
            EnvironmentManager.Instance.GetAllActiveObjects().OfType<T>().ToList();

        /// <summary>
        /// Maps the world position to a grid coordinate. A position off the map, or a tile with no
        /// structure, gives null through the ?. chain, and null does not equal Road, so the result
        /// is false.
        /// </summary>
        private static bool OnRoad(EnvironmentObject walker)
        {
            var map = MapManager.Instance.GridMap;
            return map.GetTile(map.WorldToCoordinate(walker.transform.position))?.GetStructure()?.structureType == StructureType.Road;
        }

        [Fact]
        public void WalkersAndCarsFillTheRoadsAsTheCityGrowsAndMoveFromTileToTile()
        {
            PlayerHarness.Play(NewRun);
            Assert.Empty(Active<Car>());

            var output = PlayerHarness.Continue(PlayerHarness.TypeInConsole("add pop 40"));
            var walkers = Active<Human>();
            var cars = Active<Car>();
            // One walker per four inhabitants, by integer division: a population of 43 would give
            // 10 walkers.
            Assert.Equal(ResourceManager.Instance.Population / 4, walkers.Count);
            Assert.Equal(3, CityLevelManager.Instance.activeLevel);
            // There is one car fewer than the level, so level 3 gives two cars.
            Assert.Equal(CityLevelManager.Instance.activeLevel - 1, cars.Count);
            var before = walkers.Select(w => w.transform.position).ToList();

            output += PlayerHarness.Continue(new[] { "wait 5" });
            Assert.All(walkers.Concat<EnvironmentObject>(cars), w => Assert.True(w.gameObject.activeInHierarchy && OnRoad(w)));
            // More than half of the walkers must have moved in the 5 seconds. With 10 walkers that
            // means at least 6.
            Assert.True(walkers.Select(w => w.transform.position).Where((p, i) => p != before[i]).Count() > walkers.Count / 2);
            // The output holds the text of both Continue calls, so an exception in either one
            // fails the test.
            Assert.DoesNotContain("exception:", output);
        }

        [Fact]
        public void DeskPropsFollowTheUnlocksTheSetFlagsAndShrinkOnceTheMapOutgrowsThem()
        {
            PlayerHarness.Play();
            // One desk object unlocked (60 xp); industry won before, education not.
            SerializeManager<AllData>.Save("save", new AllData { metaData = new MetaData { xp = 60 } });
            // The save and the flag are written before the restarted run, so that run starts from
            // them.
            PlayerPrefs.SetInt("ind", 1);
            PlayerHarness.Continue(NewRun, restart: true);
            var environment = EnvironmentManager.Instance;
            // The props are read in order: only the first of the three shows, matching the single
            // unlock.
            Assert.Equal(new[] { true, false, false }, Kit.Get<GameObject[]>(environment, "unlockProps").Select(p => p.activeSelf));
            // With only the "ind" flag set, the rocket stays hidden while the drill shows.
            Assert.False(Kit.Get<GameObject>(environment, "rocket").activeSelf);
            Assert.True(Kit.Get<GameObject>(environment, "drill").activeSelf);

            // 15 x 15 grows to 21 x 21: past the mug's 20, not the phone's 25.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("enlarge 3x3").Append("wait 1").ToArray());
            var mug = Kit.Get<GameObject>(environment, "mug");
            // The mug is both switched off and scaled down to zero.
            Assert.False(mug.activeSelf);
            Assert.Equal(Vector3.zero, mug.transform.localScale);
            Assert.True(Kit.Get<GameObject>(environment, "phone").activeSelf);
        }

        [Fact]
        public void NewHousesFoldInWithAPitchedSoundAndRaiseFacesOfTheirBonusKind()
        {
            PlayerHarness.Play(NewRun);
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 1001", "add money 10"));
            var map = MapManager.Instance.GridMap;
            // Only empty, buildable tiles with no bonus yet are used, so each face depends only on
            // the bonus added below.
            var free = map.GetAllTiles().Where(t => t.GetStructure() == null && t.CanBuild() && t.Bonuses.Count == 0).ToList();
            // Each case pairs the bonus laid on the tile with the pop face prefab it should raise.
            // A null bonus lays none and expects the neutral face.
            var cases = new (TileBonus bonus, string face)[]
            {
                (new PositiveEnvironmentBonus(), "PositivePopFace"), (new NegativeEnvironmentBonus(), "NegativePopFace"),
                (null, "NeutralPopFace")
            };
            // Index i * Count / 3 spreads the picks over the list: with 90 free tiles it picks
            // indexes 0, 30 and 60.
            for (var i = 0; i < cases.Length; i++)
            {
                // Tiles far apart, so one house's bonuses never reach the next one's tile.
                var tile = free[i * free.Count / 3];
                if (cases[i].bonus != null)
                {
                    tile.AddBonus(cases[i].bonus, tile.Coordinate);
                }

                // The House card is looked up again each round, because the one from the last
                // round was played.
                var house = CardSystem.HandManager.Instance.Hand.First(c => c.GetId() == 1001);
                PlayerHarness.Continue(new[] { PlayerHarness.Click(house), $"tile {tile.Coordinate.x} {tile.Coordinate.y}" });
                var faces = Object.FindObjectsOfType<PopFace>();
                // Unity adds "(Clone)" to instantiated copies. Distinct leaves a single name only
                // if every face is of the expected kind.
                Assert.Equal(new[] { cases[i].face + "(Clone)" }, faces.Select(f => f.name).Distinct());
                Assert.Equal(2, faces.Length);
                // They rise over the house and face the camera.
                Assert.All(faces, f => Assert.True(f.transform.position.y > 0f));
                var toCamera = (Camera.main.transform.position - faces[0].transform.position).normalized;
                // A dot product above 0.99 puts the face's forward within about 8 degrees of the
                // line to the camera.
                Assert.True(Vector3.Dot(faces[0].transform.forward, toCamera) > 0.99f);

                // The house's part folds in with its dust and a pitched sound, and its animator rests after 4 s.
                var part = tile.GetStructure().GetComponentInChildren<BuildingPartDelay>().GetComponent<Animator>();
                Assert.Equal("Folding-In", part.CurrentState);
                Assert.True(part.GetComponent<BuildingPartDelay>().dustparticle.activeSelf);
                // Single fails unless exactly one of the sound manager's sources last played the
                // FoldIn clip.
                var source = SoundManager.Instance.GetComponentsInChildren<AudioSource>().Single(s => s.LastOneShot?.name == "FoldIn");
                Assert.InRange(source.pitch, 0.7f, 3f);
                PlayerHarness.Continue(new[] { "wait 4" });
                Assert.Empty(Object.FindObjectsOfType<PopFace>());
                // After the 4 s wait the faces are gone and the part's animator is switched off.
                Assert.False(part.enabled);
            }
        }

        [Fact]
        public void AFasterCarHopsOverASlowerOneAndTheBusTourRunsOnTheRoads()
        {
            Random.InitState(3);
            PlayerHarness.Play(NewRun);
            // Two cars set off from the same tile: the one with less time a tile hops over the other.
            var path = MapManager.Instance.GetRandomPath();
            for (var i = 0; i < 2; i++)
            {
                EnvironmentManager.Instance.StartRandomCarTour();
            }

            var cars = Active<Car>();
            foreach (var car in cars)
            {
                // Each car is reset before it gets the shared path, then sent on to its next tile.
                car.OnReset();
                car.SetPath(path);
                car.MoveNextTile();
            }

            PlayerHarness.Continue(new[] { "wait 0.2" });
            // Sorting by the private Speed field, smallest first, makes pivots[0] the hopping
            // car's and pivots[1] the other car's.
            var pivots = cars.OrderBy(c => Kit.Get<float>(c, "Speed")).Select(c => Kit.Get<GameObject>(c, "pivot").transform).ToList();
            Assert.True(pivots[0].localPosition.y > 1f);
            Assert.Equal(0f, pivots[1].localPosition.y);
            PlayerHarness.Continue(new[] { "wait 1" });
            // A second later the hop has landed: the pivot is back at 0 to 3 decimal places.
            Assert.Equal(0f, pivots[0].localPosition.y, 3);

            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2504"));
            var tour = CardSystem.HandManager.Instance.Hand.First(c => c.GetId() == 2504);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(tour) });
            // The bus is the one active car not in the earlier list. Single also fails if the card
            // spawned no car or several.
            var bus = Assert.Single(Active<Car>().Except(cars));
            Assert.Equal("Bus(Clone)", bus.name);
            var start = bus.transform.position;
            PlayerHarness.Continue(new[] { "wait 3" });
            Assert.True(OnRoad(bus) && bus.transform.position != start);
        }

        [Fact]
        public void TheCitySoundsFollowTheLevelAndTheEffectsVolume()
        {
            PlayerHarness.Play(NewRun);
            // A power plant's machinery loops at the effects volume.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("draw 2003", "add money 20"));
            // The first free 2 x 2 area gives the coordinate where the plant is placed and from
            // which it is read back.
            var at = MapManager.Instance.GridMap.GetFreeTileAreas(new Vector2Int(2, 2)).First();
            var plant = CardSystem.HandManager.Instance.Hand.First(c => c.GetId() == 2003);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(plant), $"tile {at.x} {at.y}", "wait 1" });
            var loop = MapManager.Instance.GridMap.GetTile(at).GetStructure().GetComponent<AudioSource>();
            Assert.True(loop.isPlaying);
            var sound = SoundManager.Instance;
            // The loop volume is SfxVolume times Volume, compared to 4 decimal places.
            Assert.Equal(sound.SfxVolume * sound.Volume, loop.volume, 4);
            // The city's ambience is quiet at level 1 and plays at 0.8 at level 3.
            var ambience = EnvironmentManager.Instance.GetComponentInChildren<EnvironmentAudioSource>().GetComponent<AudioSource>();
            Assert.False(ambience.isPlaying);
            // 40 more people lift the city to level 3, as the walker test also asserts.
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add pop 40"));
            PlayerHarness.Settle();
            Assert.True(ambience.isPlaying);
            Assert.Equal(sound.SfxVolume * 0.8f * sound.Volume, ambience.volume, 4);

            PlayerHarness.Continue(new[] { "key MainInputs.Pause", "click Settings", "set Sfx 0.9", "click Back" });
            // After the settings change SfxVolume reads 0.9. With Volume at 1, the ambience is
            // 0.72 and the loop 0.9.
            Assert.Equal(0.9f * 0.8f * sound.Volume, ambience.volume, 4);
            Assert.Equal(0.9f * sound.Volume, loop.volume, 4);
        }
    }
}
