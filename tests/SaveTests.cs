/*
 * Round-trips AllData through SerializeManager and checks that unreadable or absent saves come
 * back as null. xUnit builds a new instance for each test, so the constructor gives every test a
 * fresh data folder. Bytes serializes a graph with BinaryFormatter, so two graphs can be compared
 * field by field without any Equals on the data types.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Enums;
using SaveSystem;
using SaveSystem.DataTypes;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        public SaveTests()
        {
            TestSetup.FreshDataFolder();
        }

        /// <summary>
        /// Equal bytes for two graphs of the same types mean that every serialized field holds the
        /// same value.
        /// </summary>
        private static byte[] Bytes(AllData data)
        {
            using var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, data);
            return stream.ToArray();
        }

        [Fact]
        public void FilledSaveLoadsBackEqual()
        {
            // Filled down to nested lists, enums and tile data, so that any field dropped on load
            // changes the bytes.
            var data = new AllData
            {
                highScore = 420,
                metaData = new MetaData { xp = 1234 },
                runData = new RunData
                {
                    modeId = 5,
                    day = 7,
                    endGameSet = CardSet.C,
                    unlockedSets = new List<CardSet> { CardSet.A, CardSet.B },
                    mapData = new MapData
                    {
                        seed = "seed", x = 2, y = 1,
                        tiles = new List<TileData>
                        {
                            new TileData { filled = true, direction = Direction.Left, structureId = 3 },
                            new TileData { mainTile = true, tileBonusesId = new List<int> { 0, 2 } },
                        },
                    },
                    deckData = new DeckData { deck = { new CardData { id = 12, countdown = 2 } } },
                    alertData = new AlertsData(),
                },
            };

            SerializeManager<AllData>.Save("round", data);
            var loaded = SerializeManager<AllData>.Load("round");

            // The loaded graph must be a new object, not the one that was saved, or the byte check
            // would prove nothing.
            Assert.NotSame(data, loaded);
            Assert.Equal(Direction.Left, loaded.runData.mapData.tiles[0].direction);
            Assert.Equal(Bytes(data), Bytes(loaded));
        }

        [Fact]
        public void FileThatIsNotSaveDataLoadsAsNull()
        {
            Directory.CreateDirectory(Path.Combine(TestSetup.DataPath, "saves"));
            // Plain text in the saves folder under the .stratera extension, where Load("broken")
            // looks, must yield null rather than an exception; a name with no file does the same.
            File.WriteAllText(Path.Combine(TestSetup.DataPath, "saves", "broken.stratera"), "not a save");

            Assert.Null(SerializeManager<AllData>.Load("broken"));
            Assert.Null(SerializeManager<AllData>.Load("missing"));
        }
    }
}
