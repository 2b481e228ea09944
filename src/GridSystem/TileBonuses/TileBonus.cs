/*
 * Base class for the bonuses a tile carries. Each bonus holds its owning tile and the coordinate
 * it is linked to, which Tile uses to find and remove it.
 */
using System;
using Classes;
using UnityEngine;

namespace GridSystem.TileBonuses
{
    [Serializable]
    public abstract class TileBonus
    {
        public Enums.TileBonusType Type { get; protected set; }
        public Vector2Int linkedTileCoordinate = -Vector2Int.one * 5000;
        public Tile Tile;
        public abstract bool Mergeable(TileBonus bonus);
        public abstract int AfterBonusValue(int population);
        public abstract void OnLateBonus(int population);
        public abstract Color GetBonusColor();
    }
}
