/*
 * Holds a width by height grid of tiles indexed [x, y], converts between grid coordinates and
 * world positions on the x-z plane, and builds the coordinate lists that placement and pathfinding
 * use. GetTileArea makes rectangles and swaps their extents for Left and Right. GetTileAreaSide
 * cuts one-cell strips beside a rectangle, and GetTileAreaNeighbors joins four of them into the
 * ring around it, which FindPath uses to step between road tiles with A*. The static members share
 * CellSize and Pivot, and several of them read tiles through MapManager.Instance.GridMap, so that
 * map must exist before they are called.
 */
using System.Collections.Generic;
using System.Linq;
using GridSystem.Structures;
using UnityEngine;

namespace GridSystem {
    public class GridMap {
        /// <summary>
        /// Shared by every GridMap and by the static position helpers.
        /// </summary>
        public static int CellSize = 8;
        /// <summary>
        /// Indexed [x, y]; the constructor allocates it but assigns no tiles.
        /// </summary>
        public readonly Tile[,] Map;

        /// <summary>
        /// World position of the corner of cell (0, 0).
        /// </summary>
        public static Vector3 Pivot = Vector3.zero;

        /// <summary>
        /// Also resets the shared CellSize, so building a map changes world positions for every
        /// map.
        /// </summary>
        public GridMap(int width, int height, int cellSize = 1) {
            Height = height;
            Width = width;
            CellSize = cellSize;

            Map = new Tile[Width, Height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Null for any coordinate off the map, which callers use to drop such cells.
        /// </summary>
        private Tile GetTile(int x, int y) {
            if (x < 0 || y < 0 || x >= Width || y >= Height) return null;

            return Map[x, y];
        }

        /// <summary>
        /// Lists coordinates in x-major order, which the i-- step in GetFreeTileAreas relies on.
        /// </summary>
        private List<Vector2Int> GetEmptyMap(int x, int y) {
            var map = new List<Vector2Int>();
            for (var i = 0; i < x; i++)
            for (var j = 0; j < y; j++)
                map.Add(new Vector2Int(i, j));

            return map;
        }

        /// <summary>
        /// Null entries are kept.
        /// </summary>
        public List<Tile> GetAllTiles() {
            var tiles = new List<Tile>();

            for (var i = 0; i < Map.GetLength(0); i++)
            for (var j = 0; j < Map.GetLength(1); j++)
                tiles.Add(Map[i, j]);

            return tiles;
        }

        public List<Tile> GetAllTiles(Enums.StructureType type) {
            var tiles = new List<Tile>();

            for (var i = 0; i < Map.GetLength(0); i++)
            for (var j = 0; j < Map.GetLength(1); j++) {
                var tile = Map[i, j];
                if (tile.Structure == null) continue;
                if (tile.Structure.structureType == type) tiles.Add(tile);
            }

            return tiles;
        }

        /// <summary>
        /// Greedily accepts each origin, in x-major order, whose size block lies on the map with no
        /// Filled tile, then drops that block's cells as later origins. Example: on a 4 by 4 empty
        /// map with size (2, 2), (0, 0) is accepted, (0, 1), (1, 0) and (1, 1) are dropped, and (0,
        /// 2) is tested next.
        /// </summary>
        public List<Vector2Int> GetFreeTileAreas(Vector2Int size) {
            var areas = new List<Vector2Int>();

            var emptyMap = GetEmptyMap(Width, Height);

            for (var i = 0; i < emptyMap.Count; i++) {
                var origin = emptyMap[i];
                var area = GetTileArea(origin, size.x, size.y);
                if (!area.All(t => GetTile(t) != null && !GetTile(t).Filled)) continue;

                areas.Add(origin);
                foreach (var cell in area) {
                    emptyMap.Remove(cell);
                }

                // The origin, at i, was removed and the rest of the block lies after it, so the
                // next cell to test has moved down to i.
                i--;
            }

            return areas;
        }

        public int GetCellSize() {
            return CellSize;
        }

        public Vector2Int GetMapSize() {
            return new Vector2Int(Width, Height);
        }

        public Tile GetTile(Vector2Int value) {
            return GetTile(value.x, value.y);
        }

        public List<Tile> GetTileArea(List<Vector2Int> area) {
            return area.Select(GetTile).Where(tile => tile != null).ToList();
        }

        /// <summary>
        /// Grid y maps to world z: with Pivot at zero and CellSize 8, tile (2, 3) sits at (16, 0,
        /// 24) and its center at (20, 0, 28).
        /// </summary>
        public static Vector3 GetWorldPositionOfTile(int x, int y) {
            return Pivot + new Vector3(x, 0, y) * CellSize;
        }

        public static Vector3 GetWorldPositionOfTileCenter(int x, int y) {
            return Pivot + new Vector3(x, 0, y) * CellSize + new Vector3(1, 0, 1) * CellSize / 2f;
        }

        /// <summary>
        /// Floors, so (20, 0, 28) with CellSize 8 gives (2, 3), while x = -1 floors to -1 and the
        /// method returns (-1, -1) as off the map.
        /// </summary>
        public Vector2Int WorldToCoordinate(Vector3 position) {
            position -= Pivot;
            var gridPositionX = Mathf.FloorToInt(position.x / CellSize);
            var gridPositionY = Mathf.FloorToInt(position.z / CellSize);

            if (gridPositionX < 0 || gridPositionY < 0 || gridPositionX >= Width || gridPositionY >= Height) return new Vector2Int(-1, -1);
            return new Vector2Int(gridPositionX, gridPositionY);
        }

        /// <summary>
        /// A* with a cost of 1 per orthogonal step and Manhattan distance as the estimate, entering
        /// only tiles whose structure is a Road, so endTile must be a road but startTile need not
        /// be. Returns the tiles from start to end inclusive, or an empty list when the end is
        /// unreachable.
        /// </summary>
        public static List<Tile> FindPath(Tile startTile, Tile endTile) {
            var path = new List<Tile>();
            var openSet = new HashSet<Tile> { startTile };
            var closedSet = new HashSet<Tile>();
            var cameFrom = new Dictionary<Tile, Tile>();
            var gScore = new Dictionary<Tile, float>();
            var fScore = new Dictionary<Tile, float>();

            gScore[startTile] = 0;
            fScore[startTile] = Heuristic(startTile, endTile);

            while (openSet.Count > 0) {
                Tile current = null;
                var currentfScore = float.MaxValue;
                // Where runs lazily, so each tile is compared with the best fScore found so far
                // and current ends as the lowest; ties keep the first tile met.
                foreach (var tile in openSet.Where(tile => fScore.ContainsKey(tile) && fScore[tile] < currentfScore)) {
                    current = tile;
                    currentfScore = fScore[tile];
                }

                // If startTile is endTile, the result is that tile alone.
                if (current == endTile) {
                    path = ReconstructPath(cameFrom, endTile);
                    break;
                }

                openSet.Remove(current);
                closedSet.Add(current);

                if (current == null) continue;

                // A one-cell area without corners gives the four orthogonal cells, which are read
                // from MapManager.Instance.GridMap below.
                foreach (var coordinate in GetTileAreaNeighbors(new List<Vector2Int> { current.Coordinate })) {
                    var neighbor = MapManager.Instance.GridMap.GetTile(coordinate);
                    if (neighbor == null || neighbor.Structure == null || neighbor.Structure.structureType != Enums.StructureType.Road || closedSet.Contains(neighbor)) continue;

                    var tentativeGScore = gScore[current] + 1f;

                    if (!openSet.Contains(neighbor))
                        openSet.Add(neighbor);
                    else if (tentativeGScore >= gScore[neighbor])
                        continue;

                    cameFrom[neighbor] = current;
                    gScore[neighbor] = tentativeGScore;
                    fScore[neighbor] = gScore[neighbor] + Heuristic(neighbor, endTile);
                }
            }

            return path;
        }

        private static List<Tile> ReconstructPath(Dictionary<Tile, Tile> cameFrom, Tile current) {
            var path = new List<Tile> { current };

            // Inserting at the front makes the list run from start to end; startTile has no
            // predecessor and ends the loop.
            while (cameFrom.ContainsKey(current)) {
                current = cameFrom[current];
                path.Insert(0, current);
            }

            return path;
        }

        private static float Heuristic(Tile startTile, Tile endTile) {
            return Mathf.Abs(startTile.Coordinate.x - endTile.Coordinate.x) + Mathf.Abs(startTile.Coordinate.y - endTile.Coordinate.y);
        }

        /// <summary>
        /// Builds x-major coordinates from origin, with the extents swapped for Right and Left:
        /// origin (5, 5), x = 3, y = 1, Right gives (5, 5), (5, 6), (5, 7). A zero or negative
        /// extent gives no cells.
        /// </summary>
        public static List<Vector2Int> GetTileArea(Vector2Int origin, int x = 1, int y = 1, Enums.Direction direction = Enums.Direction.Down) {
            int localX;
            int localY;

            switch (direction) {
                case Enums.Direction.Down:
                case Enums.Direction.Up:
                    localY = y;
                    localX = x;
                    break;
                case Enums.Direction.Right:
                case Enums.Direction.Left:
                    localX = y;
                    localY = x;
                    break;
                default:
                    localY = y;
                    localX = x;
                    break;
            }

            var coordinates = new List<Vector2Int>();

            for (var i = 0; i < localX; i++)
            for (var j = 0; j < localY; j++)
                coordinates.Add(origin + new Vector2Int(i, j));

            return coordinates;
        }

        /// <summary>
        /// Cells off MapManager.Instance.GridMap are left out, so the list can be shorter than x
        /// times y.
        /// </summary>
        public static List<Tile> GetTileAreaAsTile(Vector2Int origin, int x = 1, int y = 1, Enums.Direction direction = Enums.Direction.Down) {
            var area = GetTileArea(origin, x, y, direction);
            var tileArea = new List<Tile>();
            foreach (var cord in area) {
                var tile = MapManager.Instance.GridMap.GetTile(cord);
                if (tile != null) {
                    tileArea.Add(tile);
                }
            }

            return tileArea;
        }

        /// <summary>
        /// Same swap as GetTileArea: (3, 1) facing Left becomes (1, 3).
        /// </summary>
        public static Vector2Int GetRotatedSize(Vector2Int size, Enums.Direction direction) {
            int localY;
            int localX;
            switch (direction) {
                case Enums.Direction.Down:
                case Enums.Direction.Up:
                    localY = size.y;
                    localX = size.x;
                    break;
                case Enums.Direction.Right:
                case Enums.Direction.Left:
                    localX = size.y;
                    localY = size.x;
                    break;
                default:
                    localY = size.y;
                    localX = size.x;
                    break;
            }
            return new Vector2Int(localX, localY);
        }

        public static List<Vector2Int> GetTileAreaNeighbors(List<Vector2Int> area, bool withCorners = false) {
            // Takes the first and last entries as the rectangle's low and high corners, in the
            // order GetTileArea produces them: (2, 2) to (4, 3) gives size (3, 2). The list must
            // not be empty.
            var size = new Vector2Int(area[^1].x - area[0].x + 1, area[^1].y - area[0].y + 1);
            return GetTileAreaNeighbors(area[0], size.x, size.y, Enums.Direction.Down, withCorners);
        }

        /// <summary>
        /// Here x is the block's extent along world y and y its extent along x. Down gives the
        /// column at origin.x - 1, Up the column at origin.x + y, Left the row at origin.y - 1 and
        /// Right the row at origin.y + x. withCorners adds one cell at each end of the strip.
        /// </summary>
        public static List<Vector2Int> GetTileAreaSide(Vector2Int origin, int x = 1, int y = 1, Enums.Direction direction = Enums.Direction.Down, bool withCorners = false) {
            var localOrigin = Vector2Int.zero;
            var localX = 0;
            var localY = 0;

            var extraLength = 0;
            var extraOffset = 0;

            if (withCorners) {
                extraOffset = 1;
                extraLength = 2;
            }

            switch (direction) {
                case Enums.Direction.Right:
                    localOrigin = origin + new Vector2Int(-extraOffset, x);
                    localX = 1;
                    localY = y + extraLength;
                    break;
                case Enums.Direction.Up:
                    localOrigin = origin + new Vector2Int(y, -extraOffset);
                    localX = x + extraLength;
                    localY = 1;
                    break;
                case Enums.Direction.Left:
                    localOrigin = origin - new Vector2Int(extraOffset, 1);
                    localX = 1;
                    localY = y + extraLength;
                    break;
                default:
                    localOrigin = origin - new Vector2Int(1, extraOffset);
                    localX = x + extraLength;
                    localY = 1;
                    break;
            }

            // localX counts cells along world y, hence the swapped argument order.
            return GetTileArea(localOrigin, localY, localX);
        }

	    public static List<Tile> GetTileAreaNeighborsAsTile(Vector2Int origin, int x = 1, int y = 1, Enums.Direction direction = Enums.Direction.Down, bool withCorners = false) {
            return GetTileAreaNeighbors(origin, x, y, direction, withCorners).Select(c => MapManager.Instance.GridMap.GetTile(c)).Where(t => t != null).ToList();
        }

        /// <summary>
        /// Only the two columns take withCorners, so each corner cell appears once. Origin (0, 0)
        /// at 1 by 1 gives (-1, 0), (0, 1), (1, 0), (0, -1); with corners, the four diagonals are
        /// added.
        /// </summary>
        public static List<Vector2Int> GetTileAreaNeighbors(Vector2Int origin, int x = 1, int y = 1, Enums.Direction direction = Enums.Direction.Down, bool withCorners = false) {
            int localY;
            int localX;
            switch (direction) {
                case Enums.Direction.Down:
                case Enums.Direction.Up:
                    localY = y;
                    localX = x;
                    break;
                case Enums.Direction.Right:
                case Enums.Direction.Left:
                    localX = y;
                    localY = x;
                    break;
                default:
                    localY = y;
                    localX = x;
                    break;
            }

            var firstCorner = GetTileAreaSide(origin, localY, localX, Enums.Direction.Down, withCorners);
            var firstRail = GetTileAreaSide(origin, localY, localX, Enums.Direction.Right);
            var secondCorner = GetTileAreaSide(origin, localY, localX, Enums.Direction.Up, withCorners);
            var secondRail = GetTileAreaSide(origin, localY, localX, Enums.Direction.Left);

            return firstCorner.Concat(firstRail).Concat(secondCorner).Concat(secondRail).ToList();
        }

        /// <summary>
        /// Builds an offset from structure.size that depends on direction: size (3, 2) gives Down
        /// (0, 0), Right (0, 3), Up (3, 2) and Left (2, 0).
        /// </summary>
        public static Vector2Int GetRotatedOriginForStructure(Enums.Direction direction, Structure structure) {
            var width = structure.size.x;
            var height = structure.size.y;

            switch (direction) {
                case Enums.Direction.Down:
                    return new Vector2Int(0, 0);
                case Enums.Direction.Right:
                    return new Vector2Int(0, width);
                case Enums.Direction.Up:
                    return new Vector2Int(width, height);
                case Enums.Direction.Left:
                    return new Vector2Int(height, 0);
				default:
					return Vector2Int.zero;
            }
        }
    }
}
