/*
 * Serializable save record for one map tile: fill state, direction, structure, linked bonus tile
 * coordinates and gained population.
 */
using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class TileData : SaveData
    {
        public bool filled;
        public bool mainTile;
        public Direction direction;
        
        public int structureId;
        public bool systemBuild;
        
        public List<int> bonusesLinkedTileX = new List<int>();
        public List<int> bonusesLinkedTileY = new List<int>();
        /// <summary>
        /// Unlike the two coordinate lists, this list has no initializer, so it is null on a new
        /// record.
        /// </summary>
        public List<int> tileBonusesId;
        public int gainedPop;
    }
}
