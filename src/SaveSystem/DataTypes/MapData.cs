/*
 * Serializable save record of the map: a seed string, x and y integers, and a TileData list.
 */
using System.Collections.Generic;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class MapData : SaveData
    {
        public string seed;
        public int x;
        public int y;
        public List<TileData> tiles;
    }
}
