/*
 * Records one grid cell: whether it is filled, the structure on it, the bonuses that affect it,
 * and two highlight objects placed over it. BaseCoordinate is an offset from this tile to the tile
 * holding the structure, and LinkedCoordinates are offsets to the other tiles of the same group.
 * GetStructure follows the base offset when this tile has no structure of its own. Bonuses are
 * added and removed by their runtime type and the coordinate they are linked to.
 * ClearLinkedBonuses strips, from every tile, the bonuses linked to this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GridSystem.Structures;
using GridSystem.TileBonuses;
using Managers;
using ScriptableObjects;
using UnityEngine;

namespace GridSystem
{
    public class Tile
    {
        /// <summary>
        /// Two stacked highlight layers; HighlightTile colours one layer per colour it is given.
        /// </summary>
        private const int HighlightCount = 2;
        private const float HighlightYMultiplier = 4;
        public bool Filled;
        public Vector2Int Coordinate;
        public Vector2Int BaseCoordinate;
        public readonly List<TileBonuses.TileBonus> Bonuses = new List<TileBonuses.TileBonus>();
        public List<Vector2Int> LinkedCoordinates = new List<Vector2Int>();
        public Structure Structure;
        private GameObject[] _highlight;
        private Material[] _highlightMat;

        /// <summary>
        /// Builds a tile at a new coordinate with fresh highlights and copies another tile's state.
        /// The two lists are copied so the tiles don't share them, but the bonus objects and the
        /// structure are shared. The structure's BaseTile then points to the new tile.
        /// </summary>
        public Tile(Vector2Int coordinate, GameObject tileHighlight, Tile tile)
        {
            ResetTile();
            Coordinate = coordinate;
            CreateHighlights(tileHighlight);
            Filled = tile.Filled;
            Bonuses = new List<TileBonus>(tile.Bonuses);
            BaseCoordinate = tile.BaseCoordinate;
            LinkedCoordinates = new List<Vector2Int>(tile.LinkedCoordinates);
            Structure = tile.Structure;
            if (Structure != null) Structure.BaseTile = this;
        }

        /// <summary>
        /// Creates no highlight objects, so HighlightTile and CloseHighlight need a tile built with
        /// a highlight prefab.
        /// </summary>
        public Tile()
        {
            ResetTile();
            Coordinate = new Vector2Int();
        }

        public Tile(Vector2Int coordinate, GameObject tileHighlight)
        {
            ResetTile();
            Coordinate = coordinate;
            CreateHighlights(tileHighlight);
        }

        private void CreateHighlights(GameObject tileHighlight)
        {
            _highlight = new GameObject[HighlightCount];
            _highlightMat = new Material[HighlightCount];
            for (int a = 0; a < HighlightCount; a++)
            {
                _highlight[a] = UnityEngine.Object.Instantiate(tileHighlight);
                var highlightChild = _highlight[a].transform.GetChild(0);
                highlightChild.localScale = new Vector3(1, 0.2f, 1);
                // Each layer is raised by its index times 4 in the child's local space: layer 0
                // sits at 0 and layer 1 at 4. Both are offset half a unit on x and z.
                highlightChild.localPosition = new Vector3(0.5f, a * HighlightYMultiplier, 0.5f);
                _highlight[a].transform.position =
                    GridMap.GetWorldPositionOfTile(Coordinate.x, Coordinate.y);
                // The parent's scale multiplies the child's offsets: with y scale 0.4, layer 1's
                // local height of 4 becomes 1.6 in world units.
                _highlight[a].transform.localScale = new Vector3(GridMap.CellSize, 0.4f, GridMap.CellSize);
                // Reading Renderer.material gives each highlight its own material instance, so the
                // two layers can hold different colours.
                _highlightMat[a] = _highlight[a].GetComponentInChildren<MeshRenderer>().material;
                _highlight[a].SetActive(false);
            }
        }

        /// <summary>
        /// The argument only selects the type. A new bonus of that type is made, owned by this tile
        /// and linked to linkedTile, and any other bonus type is ignored.
        /// </summary>
        public void AddBonus(TileBonuses.TileBonus bonus, Vector2Int linkedTile)
        {
            switch (bonus)
            {
                case PositiveEnvironmentBonus:
                {
                    var positiveEnvironmentBonus = new PositiveEnvironmentBonus
                        { Tile = this, linkedTileCoordinate = linkedTile };
                    Bonuses.Add(positiveEnvironmentBonus);
                    break;
                }
                case NegativeEnvironmentBonus:
                {
                    var negativeEnvironmentBonus =
                        new NegativeEnvironmentBonus { Tile = this, linkedTileCoordinate = linkedTile };
                    Bonuses.Add(negativeEnvironmentBonus);
                    break;
                }
                case SafetyBonus:
                {
                    var safetyBonus = new SafetyBonus { Tile = this, linkedTileCoordinate = linkedTile };
                    Bonuses.Add(safetyBonus);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the first bonus of the same type with the same linked coordinate. The Any check
        /// looks only at the type, so when a bonus of that type exists but none has a matching
        /// link, First throws.
        /// </summary>
        public void RemoveBonus(TileBonus bonus)
        {
            switch (bonus)
            {
                case PositiveEnvironmentBonus:
                    if (Bonuses.Any(b => b is PositiveEnvironmentBonus))
                        Bonuses.Remove(Bonuses.First(b => b is PositiveEnvironmentBonus &&
                                                          b.linkedTileCoordinate ==
                                                          bonus.linkedTileCoordinate));
                    break;
                case NegativeEnvironmentBonus:
                    if (Bonuses.Any(b => b is NegativeEnvironmentBonus))
                        Bonuses.Remove(Bonuses.First(b => b is NegativeEnvironmentBonus &&
                                                          b.linkedTileCoordinate ==
                                                          bonus.linkedTileCoordinate));
                    break;
                case SafetyBonus:
                {
                    if (Bonuses.Any(b => b is SafetyBonus))
                        Bonuses.Remove(Bonuses.First(b => b is SafetyBonus &&
                                                          b.linkedTileCoordinate ==
                                                          bonus.linkedTileCoordinate));
                    break;
                }
            }
        }

        public Tile GetBaseTile()
        {
            // On a reset tile the offset is (-5000, -5000), so the lookup lands far from any real
            // coordinate.
            return MapManager.Instance.GridMap.GetTile(Coordinate + BaseCoordinate);
        }

        public List<Tile> GetLinkedTiles()
        {
            var map = MapManager.Instance.GridMap;
            // Linked offsets are relative to this tile's coordinate, like BaseCoordinate.
            return LinkedCoordinates.Select(coordinate => map.GetTile(Coordinate + coordinate)).ToList();
        }

        /// <summary>
        /// More than two colours runs past the arrays and throws. One colour shows layer 0 and
        /// hides layer 1, and an empty array hides both.
        /// </summary>
        public void HighlightTile(Color[] color)
        {
            var i = 0;
            foreach (Color c in color)
            {
                _highlightMat[i].color = c;
                _highlight[i].SetActive(true);
                i++;
            }

            for (int j = i; j < HighlightCount; j++)
            {
                _highlight[j].SetActive(false);
            }
        }

        public void CloseHighlight()
        {
            foreach (var t in _highlight)
                t.SetActive(false);
        }

        public Structure GetStructure()
        {
            // Unity's bool test on the structure treats a destroyed structure as missing and then
            // falls back to the base tile.
            return Structure ? Structure : GetBaseTile()?.Structure;
        }

        public bool CanBuild()
        {
            // A filled tile is buildable only if its structure allows overbuilding, while an empty
            // tile always is. A filled tile must therefore resolve to a structure.
            return Filled ? GetStructure().canOverbuild : !Filled;
        }

        public bool OverBuild()
        {
            return GetStructure() != null && GetStructure().canOverbuild;
        }

        public void ResetTileAndGroup()
        {
            Filled = false;
            // The linked tiles are collected before this tile's reset, because ResetTile clears
            // LinkedCoordinates. Each tile reset also reactivates the ground object at its cell.
            var linkedTiles = GetLinkedTiles();
            foreach (var t in linkedTiles)
            {
                t.ResetTile();
                MapManager.Instance.GroundMap[t.Coordinate.x, t.Coordinate.y].SetActive(true);
            }

            ResetTile();
            MapManager.Instance.GroundMap[Coordinate.x, Coordinate.y].SetActive(true);
        }

        public void ClearLinkedBonuses()
        {
            // Scans every tile on the map for bonuses linked to this tile's coordinate.
            var toRemove = MapManager.Instance.GridMap.GetAllTiles().
                Where(t => t.Bonuses.Any(b => b.linkedTileCoordinate == Coordinate)).ToList();
            foreach (var t in toRemove)
            {
                // Matches are gathered into a separate list first, because RemoveBonus changes
                // t.Bonuses and removing during the Where enumeration would throw.
                var rem = new List<TileBonuses.TileBonus>();
                foreach (var b in t.Bonuses.Where(b => b.linkedTileCoordinate == Coordinate))
                {
                    rem.Add(b);
                }

                foreach (var r in rem)
                {
                    t.RemoveBonus(r);
                }
            }
        }

        private void ResetTile()
        {
            Filled = false;
            // Sentinel offset of (-5000, -5000) marking a tile with no base tile; TileBonus uses
            // the same default for its link.
            BaseCoordinate = -Vector2Int.one * 5000;
            LinkedCoordinates = new List<Vector2Int>();
            Structure = null;
        }
    }
}
