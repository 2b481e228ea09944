/*
 * Runs the grid mode that places structures. A structure becomes active either from the preset
 * array or from a building card. While the cursor moves, UpdateHighlight shows a silhouette ghost,
 * or a scaled box when there is no silhouette, tinted blue or red by CanBuild, along with bonus
 * previews. A click or drag release calls BuildStructure. It instantiates the prefab, destroys
 * overbuilt structures, and links every footprint tile to the base tile. It then spreads the
 * card's bonuses to empty neighbours, consumes the bonuses under the footprint into
 * LastBuildBonuses, and spawns population faces. SetBuilding must run before input arrives,
 * because every handler reads ActiveBuilding.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Classes;
using GridSystem.Structures;
using GridSystem.TileBonuses;
using TMPro;
using UI;
using UnityEngine;
using DeckManager = CardSystem.DeckManager;
using Structure = GridSystem.Structures.Structure;

namespace GridSystem.GridStates
{
    public class BuildState : GridState
    {
        /// <summary>
        /// Preset structures chosen by index through SelectStructure. The constructor picks index
        /// 0.
        /// </summary>
        private readonly Structure[] _structures;
        /// <summary>
        /// Set on every build, including system builds, to the Structure component of the new
        /// instance.
        /// </summary>
        public Structure LastBuildStructure;
        public Structure ActiveBuilding { get; private set; }
        /// <summary>
        /// Cleared at the start of each BuildStructure call. For non-system builds it is then
        /// filled with the bonuses that lay on the footprint before they were consumed. Its
        /// TotalPopBonus picks which population face prefab is spawned.
        /// </summary>
        public readonly List<TileBonus> LastBuildBonuses = new();
        /// <summary>
        /// Every per-structure preview panel cloned from _bonusUI. They are kept so that
        /// CloseHighlight and UpdateHighlight can hide all of them at once.
        /// </summary>
        private readonly List<BonusUIPanel> _bonusTexts = new();
        private Props.PopFace _negativePopFace;
        private Props.PopFace _positivePopFace;
        private Props.PopFace _notrPopFace;
        /// <summary>
        /// Set only by the card overload of SetBuilding and cleared by OnReset. While it is null,
        /// no bonuses are spread, no population faces appear, no bonus panel shows and the card's
        /// required bonus is not checked.
        /// </summary>
        private BuildingCard _activeBuildingCard;
        /// <summary>
        /// Ghost copies are created as children of this object, so UpdateHighlight moves and
        /// rotates only the parent to place the ghost.
        /// </summary>
        private readonly GameObject _ghostParent;
        /// <summary>
        /// Parent of the bonus marker meshes, so DisableBonusMeshes can destroy them all by walking
        /// its children.
        /// </summary>
        private readonly GameObject _bonusParent;
        /// <summary>
        /// Null when the active structure has no silhouette. In that case UpdateHighlight uses the
        /// _highlight box instead.
        /// </summary>
        private GameObject _ghost;
        private readonly GameObject _highlight;
        private readonly BonusUIPanel _bonusUI;
        private MeshRenderer _ghostMesh;
        private readonly MeshRenderer _highlightMesh;
        /// <summary>
        /// Used only for rotatable structures, because GetDirection returns Down for the others.
        /// SetBuilding does not reset it, so the last rotation carries over to the next structure.
        /// </summary>
        private Enums.Direction _direction;
        /// <summary>
        /// Indexed by the integer value of each bonus's Type in EnableBonusMeshes.
        /// </summary>
        private readonly GameObject[] _bonusMeshes;
        private readonly TMP_Text _bonusUIText;
        /// <summary>
        /// Applied to the ghost or box when CanBuild fails; _blue is applied when it succeeds.
        /// </summary>
        private readonly Material _red;
        private readonly Material _blue;

        /// <summary>
        /// popFaces must hold at least three entries, read in the order positive, negative,
        /// neutral. The constructor ends by selecting preset 0, so ActiveBuilding is set only if
        /// structures is non-empty.
        /// </summary>
        public BuildState(MapManager map, GameObject uiPanel, Structure[] structures, GameObject highlight, Material red,
            Material blue, GameObject[] bonusMeshes, Props.PopFace[] popFaces, BonusUIPanel bonusUI) : base(map, uiPanel)
        {
            _structures = structures;
            // Both parents are created once here and live as long as the state does. Their
            // children are created and destroyed repeatedly.
            _ghostParent = new GameObject("ghostParent");
            _bonusParent = new GameObject("bonusParent");
            _positivePopFace = popFaces[0];
            _negativePopFace = popFaces[1];
            _notrPopFace = popFaces[2];
            _highlight = highlight;
            _bonusMeshes = bonusMeshes;
            _highlightMesh = highlight.GetComponentInChildren<MeshRenderer>();
            _red = red;
            _blue = blue; 
            _bonusUI = bonusUI;
            _bonusUIText = bonusUI.GetComponentInChildren<TMP_Text>();

            SelectStructure(0);
        }

        public override void OnStart()
        {
            // Rebuilds the bonus markers on entry, because a build clears footprint bonuses and
            // adds new ones to neighbours, which leaves the old markers stale.
            _ghostParent.SetActive(true);
            UpdateBonusMeshes();
        }
        /// <summary>
        /// Swaps the active structure and spawns a fresh silhouette ghost under _ghostParent. The
        /// ghost's mesh is the first MeshRenderer found among its children. CloseHighlight at the
        /// end hides the new ghost until the next UpdateHighlight places it. This overload leaves
        /// _activeBuildingCard as it was.
        /// </summary>
        public void SetBuilding(Structure building)
        {
            HideOldGhosts();
            ActiveBuilding = building;

            if (ActiveBuilding.silhouette != null)
            {
                _ghost = Object.Instantiate(ActiveBuilding.silhouette, _ghostParent.transform);
                _ghost.SetActive(true);

                _ghostMesh = _ghost.GetComponentInChildren<MeshRenderer>();
            }
            else
            {
                _ghost = null;
                _ghostMesh = null;
            }

            CloseHighlight();
        }
        /// <summary>
        /// GetStructure may return null here, in which case no ghost is made. The card is stored
        /// before the structure, so the card rules in CanBuild and BuildStructure apply to this
        /// structure.
        /// </summary>
        public void SetBuilding(BuildingCard building)
        {
            HideOldGhosts();
            _activeBuildingCard = building;
            ActiveBuilding = building.GetStructure();

            if (ActiveBuilding != null && ActiveBuilding.silhouette != null)
            {
                _ghost = Object.Instantiate(ActiveBuilding.silhouette, _ghostParent.transform);
                _ghost.SetActive(true);

                _ghostMesh = _ghost.GetComponentInChildren<MeshRenderer>();
            }
            else
            {
                _ghost = null;
                _ghostMesh = null;
            }

            CloseHighlight();
        }
        /// <summary>
        /// Destroys the ghost and clears the active structure. Any input handler that reads
        /// ActiveBuilding needs a SetBuilding call after this.
        /// </summary>
        private void ResetBuilding()
        {
            HideOldGhosts();
            ActiveBuilding = null;
            _ghost = null;
            _ghostMesh = null;
        }
        private void HideOldGhosts()
        {
            // The true argument includes inactive children. GetComponentsInChildren also returns
            // the parent's own transform, which is skipped so the parent survives.
            foreach (var child in _ghostParent.GetComponentsInChildren<Transform>(true))
            {
                if (child == _ghostParent.transform)
                    continue;
                // Unity's Destroy takes effect only at the end of the frame, so the ghost is
                // deactivated first to vanish immediately.
                child.gameObject.SetActive(false);
                Object.Destroy(child.gameObject);
            }
        }

        public override void OnActiveTileChanged()
        {
            UpdateHighlight();
        }

        public override void OnStateOver()
        {
            CloseHighlight();
            _bonusUI.gameObject.SetActive(false);
            MapManager.Instance.CloseAllHighlights();
            _bonusParent.SetActive(false);
        }

        /// <summary>
        /// Builds on the hovered tile in the current direction and plays the card. When the
        /// placement is invalid nothing happens and the state stays active, so the player can try
        /// another tile.
        /// </summary>
        public override void OnLeftClick()
        {
            var activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());
            if (activeTile == null)
            {
                CloseHighlight(); 
                return;
            }
            var area = GridMap.GetTileArea(activeTile.Coordinate, ActiveBuilding.size.x,
                ActiveBuilding.size.y, GetDirection());
            if (CanBuild(area, activeTile))
            {
                // Goes through the internal overload, which computes the facing again with the
                // same GetDirection rule used for area.
                BuildStructure(activeTile, Map.GetActiveCoordinate(), area, ActiveBuilding);
                HandManager.Instance.PlayState.PlayCard();
                CloseHighlight();
            }
        }

        /// <summary>
        /// Handles drag and drop. It returns at once when MapManager reports that the last release
        /// landed on a card object. Unlike a click, a failed placement here forces the active hand
        /// state to end.
        /// </summary>
        public override void OnLeftClickRelease() // Drag & Drop
        {
            if (MapManager.Instance.LastReleaseObjectIsCard) return;
            var activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());
            if (activeTile == null)
            {
                CloseHighlight(); 
                return;
            }
            var area = GridMap.GetTileArea(activeTile.Coordinate, ActiveBuilding.size.x,
                ActiveBuilding.size.y, GetDirection());
            if (CanBuild(area, activeTile))
            {
                BuildStructure(activeTile, Map.GetActiveCoordinate(), area, ActiveBuilding);
                HandManager.Instance.PlayState.PlayCard();
                CloseHighlight();
            }
            else
                HandManager.Instance.ActiveStateForceOver();
        }

        public override void OnRightClick()
        {
            // Non-rotatable structures ignore rotation input, because GetDirection would pin them
            // to Down anyway.
            if (!ActiveBuilding.rotatable)
                return;
            // UpdateHighlight runs right after every direction change so that the preview and the
            // validity colour follow the new rotation.
            _direction = MapManager.ChangeDirectionToRight(_direction);
            UpdateHighlight();
        }
        public override void OnLeftShoulder()
        {
            if (!ActiveBuilding.rotatable)
                return;
            _direction = MapManager.ChangeDirectionToLeft(_direction);
            UpdateHighlight();
        }

        public override void OnReset()
        {
            ResetBuilding();
            _activeBuildingCard = null;
        }

        public void SelectStructure(int value)
        {
            // An index past the end is ignored and keeps the current building.
            if (_structures.Length <= value)
                return;
            SetBuilding(_structures[value]);
        }
        private void UpdateBonusMeshes()
        {
            // Old markers are destroyed before new ones are made, so bonuses already consumed by
            // builds do not leave markers behind.
            DisableBonusMeshes();
            EnableBonusMeshes();
        }

        public void EnableBonusMeshes()
        {
            // Places one marker per bonus on every tile of the map.
            var tiles = Map.GridMap.GetAllTiles();

            foreach (var tile in tiles)
            {
                // Used as a height offset so that several bonuses on one tile stack upward. For
                // example, two bonuses put markers at the tile position plus 0 and plus 1 on the Y
                // axis.
                var counter = 0f;
                var position = GridMap.GetWorldPositionOfTile(tile.Coordinate.x, tile.Coordinate.y);

                foreach (var b in tile.Bonuses)
                {
                    // The marker is parented under _bonusParent, and its position is then
                    // overwritten to the stacked tile position.
                    var bonusMesh = Object.Instantiate(_bonusMeshes[(int)b.Type], _bonusParent.transform, true);

                    bonusMesh.transform.position = position + Vector3.up * counter;
                    counter++;

                }
            }
            _bonusParent.SetActive(true);
        }
        public void DisableBonusMeshes()
        {
            // The children are copied to a list first, so the transform's child enumeration is not
            // walked while objects are being destroyed.
            foreach (var t in _bonusParent.transform.Cast<Transform>().ToList())
            {
                Object.Destroy(t.gameObject);
            }
        }

        private Enums.Direction GetDirection()
        {
            // Non-rotatable structures always face Down, whatever _direction holds.
            return ActiveBuilding.rotatable ? _direction : Enums.Direction.Down;
        }

        /// <summary>
        /// Does the actual placement. When systemBuild is true it skips registration in
        /// PlacedBuildings and all bonus handling. The population faces further down still depend
        /// only on _activeBuildingCard.
        /// </summary>
        private Structure BuildStructure(Tile tile, Vector2Int coordinate, List<Vector2Int> area,
            Structure structure, Enums.Direction direction, bool systemBuild = false)
        {
            // Cleared first, so a system build leaves this list empty.
            LastBuildBonuses.Clear();
            var build = Object.Instantiate(structure.gameObject);
            // The prefab's position is the base tile's world corner plus the rotated origin offset
            // scaled by the cell size, with the facing angle applied around Y. UpdateHighlight
            // uses the same math, so the building lands exactly where the ghost was shown.
            var rotatedOrigin = GridMap.GetRotatedOriginForStructure(direction, structure);
            var structureTransform = build.transform;
            structureTransform.position = GridMap.GetWorldPositionOfTile(coordinate.x, coordinate.y) +
                                        new Vector3(rotatedOrigin.x, 0, rotatedOrigin.y) * Map.GridMap.GetCellSize();
            structureTransform.eulerAngles = new Vector3(0, MapManager.GetDirectionAngle(direction), 0);

            // When the base tile is already occupied, that structure is destroyed through its base
            // tile, or through this tile when GetBaseTile returns null, and the map is told an
            // overbuild happened.
            if (tile.GetStructure() != null)
            {
                DestroyMapState.DestroyBuilding(tile.GetBaseTile() ?? tile);
                Map.OnOverbuild();
            }
                

            tile.ResetTileAndGroup();

            var built = build.GetComponent<Structure>();
            built.UiTextPos = area.GetCenterPositionOfArea();
           
            LastBuildStructure = built;

            // The base tile owns the structure and records its direction. The other footprint
            // tiles only point back to the base tile in the loop further down.
            tile.Structure = built;
            tile.Structure.Direction = direction;
            tile.Structure.BaseTile = tile;
            tile.Filled = true;
            // Hides the ground piece under the base tile. Each linked tile has its ground hidden
            // the same way below.
            Map.GroundMap[tile.Coordinate.x, tile.Coordinate.y].SetActive(false);
            if (!systemBuild)
                Map.PlacedBuildings.Add(built);

            // Only the non-system case has a body. System builds therefore skip bonus spreading
            // and bonus consumption.
            switch (systemBuild)
            {
                case false:
                {
                    // The card's resource decides which bonuses the building emits. Safety above
                    // zero adds a SafetyBonus. Environment above zero adds a positive bonus, below
                    // zero a negative one, and zero adds none.
                    if (_activeBuildingCard != null)
                    {
                        var bonuses = new List<TileBonus>();

                        if (_activeBuildingCard.GetResource().safety > 0)
                            bonuses.Add(new SafetyBonus());
                        if (_activeBuildingCard.GetResource().environment > 0)
                            bonuses.Add(new PositiveEnvironmentBonus());
                        else if (_activeBuildingCard.GetResource().environment < 0)
                            bonuses.Add(new NegativeEnvironmentBonus()); 
                        // The size is already rotated, so the neighbour ring is requested with
                        // Down. This stops the rotation from being applied twice.
                        var size = GridMap.GetRotatedSize(structure.size, direction);
                        var neighbors = GridMap.GetTileAreaNeighborsAsTile(coordinate, size.x, size.y, Enums.Direction.Down,
                            true)
                                              .Where(t => t.Filled).ToList();
                        var structs = new List<Structure>();
                        if (bonuses.Count > 0)
                        {
                            // Each populated neighbouring structure receives OnLateBonus once per
                            // emitted bonus. For example, two bonuses and three populated
                            // neighbours give six calls.
                            foreach (var t in neighbors)
                            {
                                if (t.GetStructure().Pop > 0)
                                    structs.Add(t.GetStructure());
                            }

                            foreach (var bonus in bonuses)
                            {
                                foreach (var s in structs)
                                    bonus.OnLateBonus(s.Pop);
                            }
                        }

                        // A lazy query that is enumerated again for each bonus. Each empty
                        // neighbour tile is offered every bonus.
                        var neigbhorsempty = GridMap
                                             .GetTileAreaNeighborsAsTile(coordinate, size.x,size.y, Enums.Direction.Down, true)
                        .Where(t => t.Filled == false);
                        foreach (var bonus in bonuses)
                            foreach (var t in neigbhorsempty)
                            {
                                // A tile with no bonuses always accepts the new one.
                                if (t.Bonuses.Count < 1)
                                    t.AddBonus(bonus, tile.Coordinate);
                                else
                                {
                                    var list = t.Bonuses;
                                    var result = new List<bool>();
                                    // Walks a copy of the tile's bonus list and stops at the first
                                    // bonus that refuses to merge. The new bonus is added only
                                    // when every existing bonus is Mergeable with it. For example,
                                    // with [A, B] where B refuses, result is [true, false] and
                                    // nothing is added.
                                    foreach (var tileBonus in new List<TileBonus>(list))
                                    {
                                        var mergeable = tileBonus.Mergeable(bonus);
                                        result.Add(mergeable);
                                        if (!mergeable)
                                            break;
                                    }
                                  
                                    if(result.All(b => b))
                                        t.AddBonus(bonus, tile.Coordinate);
                                }
                            }

                    }
                    // The bonuses lying under the new footprint are recorded into LastBuildBonuses
                    // and then removed from the tiles, so each bonus is consumed by one build
                    // only. The markers are hidden because they no longer match the tiles until
                    // the next OnStart.
                    var tilesWithBonuses = (MapManager.Instance.GridMap.GetTileArea(area).Where(n => n.Bonuses.Count > 0)).ToArray();

                    foreach (var bonusTile in tilesWithBonuses)
                    {
                        foreach (var tileBonus in bonusTile.Bonuses)
                        {
                            LastBuildBonuses.Add(tileBonus);
                        }
                    }

                    foreach (var bonusTile in tilesWithBonuses)
                    {
                        bonusTile.Bonuses.Clear();
                    }
                    _bonusParent.SetActive(false);

                    break;
                }
            }

            // Only the base coordinate's one-tile ring is updated. The new structure refreshes
            // from its neighbours, and each neighbour that is also IUpdateable refreshes from its
            // own ring, so connecting pieces can react to the new arrival.
            if(build.TryGetComponent(out IUpdateable updateable))
            {
                var neighbors = GridMap.GetTileAreaNeighbors(coordinate, 1, 1, Enums.Direction.Down);
                updateable.UpdateIt(neighbors);
                foreach (var n in neighbors)
                {
                    var currentTile = Map.GridMap.GetTile(n);

                    if (currentTile != null && currentTile.GetStructure() != null && currentTile.GetStructure().TryGetComponent(out IUpdateable neighborUpdateable))
                        neighborUpdateable.UpdateIt(GridMap.GetTileAreaNeighbors(n, 1, 1, Enums.Direction.Down));
                }
            }

            // Links each non-base footprint tile to the base tile after clearing any structure
            // standing on it. The two sides store opposite offsets. For example, a base at (2,3)
            // and a tile at (3,3) give the base a linked offset of (1,0) and the tile a
            // BaseCoordinate of (-1,0).
            foreach (var tempTile in area.Select(t => Map.GridMap.GetTile(t)).Where(tempTile => tempTile != tile))
            {
                if (tempTile.GetStructure() != null)
                {
                    DestroyMapState.DestroyBuilding(tempTile.GetBaseTile() ?? tempTile);
                    Map.OnOverbuild();
                }

                tempTile.ResetTileAndGroup();

                tile.LinkedCoordinates.Add(tempTile.Coordinate - tile.Coordinate);
                tempTile.BaseCoordinate = tile.Coordinate - tempTile.Coordinate;

                tempTile.Filled = true;
                Map.GroundMap[tempTile.Coordinate.x, tempTile.Coordinate.y].SetActive(false);
            }

            // MeshHandler is called only after every footprint tile is linked and filled.
            built.MeshHandler();
            MapManager.Instance.CloseAllHighlights();

            // Spawns one face per point of card population at the footprint's centroid. The prefab
            // is chosen by the sign of the consumed bonuses' TotalPopBonus: positive, negative, or
            // neutral when it is zero. For example, population 3 with a total of -1 spawns three
            // negative faces.
            if (_activeBuildingCard != null && _activeBuildingCard.GetPopulation() > 0)
            {
                var population = _activeBuildingCard.GetPopulation() ;
                var popBonus = LastBuildBonuses.TotalPopBonus();

                var tileCenters = area.Select(t => GridMap.GetWorldPositionOfTileCenter(t.x, t.y));
                // The centroid is the average of the footprint tile centres. For example, tiles
                // whose centres lie at x 0.5 and 1.5 give a centroid x of 1.0.
                var centroid = tileCenters.Aggregate(Vector3.zero, (sum, center) => sum + center);

                centroid = centroid / tileCenters.Count();

                if (popBonus > 0)
                {
                    for (var i = 0; i < Mathf.Abs(population); i++)
                    {
                        var instance = Object.Instantiate(_positivePopFace);
                        instance.gameObject.SetActive(true);
                        instance.transform.position = centroid;
                    }
                }
                else if (popBonus < 0)
                {
                    for (var i = 0; i < Mathf.Abs(population); i++)
                    {
                        var instance = Object.Instantiate(_negativePopFace);
                        instance.gameObject.SetActive(true);
                        instance.transform.position = centroid;
                    }
                }
                else
                {
                    for (var i = 0; i < Mathf.Abs(population); i++)
                    {
                        var instance = Object.Instantiate(_notrPopFace);
                        instance.gameObject.SetActive(true);
                        instance.transform.position = centroid;
                    }
                }
            }

            return built;
        }

        /// <summary>
        /// A non-rotatable structure is always built facing Down.
        /// </summary>
        internal void BuildStructure(Tile tile, Vector2Int coordinate, List<Vector2Int> area, Structure structure, bool systemBuild = false) 
            => BuildStructure(tile, coordinate, area, structure, structure.rotatable ? GetDirection() : Enums.Direction.Down, systemBuild);
        
         /// <summary>
         /// Entry point for building from code at an explicit direction, regardless of whether the
         /// structure is rotatable. It returns null without building when the coordinate has no
         /// tile.
         /// </summary>
         public Structure Build(Vector2Int coordinate, Structure structure, Enums.Direction direction = Enums.Direction.Down, bool systemBuild = false)
        {
            var tile = Map.GridMap.GetTile(coordinate);
            var area = GridMap.GetTileArea(coordinate, structure.size.x, structure.size.y, direction);

            return tile == null ? null : BuildStructure(tile, coordinate, area, structure, direction, systemBuild);
        }

        /// <summary>
        /// Checks placement rules in order: custom overbuild demand, tile availability, the card's
        /// required bonus, then neighbour requirements, either per side or on any side. The first
        /// failing rule returns false.
        /// </summary>
        private bool CanBuild(List<Vector2Int> area, Tile tile)
        {
            var coordinate = tile.Coordinate;

            // For Down and Up the structure's x and y are swapped for the side queries. For
            // example, size (2,1) facing Down gives buildSizeX 1 and buildSizeY 2.
            var buildSizeX = GetDirection() switch
            {
                Enums.Direction.Down => ActiveBuilding.size.y,
                Enums.Direction.Up => ActiveBuilding.size.y,
                _ => ActiveBuilding.size.x
            };
            var buildSizeY = GetDirection() switch
            {
                Enums.Direction.Down => ActiveBuilding.size.x,
                Enums.Direction.Up => ActiveBuilding.size.x,
                _ => ActiveBuilding.size.y
            };
            // The four sides are asked for at direction, direction+1, +2 and +3 through
            // IntToDirection. The per-side requirements below therefore turn with the structure
            // rather than with the world.
            var direction = (int)GetDirection();

            var sideDown =
                GridMap.GetTileAreaSide(coordinate, buildSizeX, buildSizeY, MapManager.IntToDirection(direction),
                    false);
            var sideRight = GridMap.GetTileAreaSide(coordinate, buildSizeX, buildSizeY,
                MapManager.IntToDirection(direction + 1), false);
            var sideUp =
                GridMap.GetTileAreaSide(coordinate, buildSizeX, buildSizeY,
                    MapManager.IntToDirection(direction + 2), false);
            var sideLeft = GridMap.GetTileAreaSide(coordinate, buildSizeX, buildSizeY,
                MapManager.IntToDirection(direction + 3), false);
            var side = sideDown.Concat(sideRight).Concat(sideUp).Concat(sideLeft).ToList();

            var sideReqMet = false;

            // With custom requirements on, a mustOverbuild structure is rejected when every
            // footprint tile exists and none reports OverBuild. If any tile is missing, this check
            // passes, but the next loop rejects the placement anyway.
            if (DeckManager.Instance.CustomReqsActive)
            {
                if (ActiveBuilding.mustOverbuild && area.All(t =>
                        Map.GridMap.GetTile(t) != null && !Map.GridMap.GetTile(t).OverBuild()))
                    return false;
            }

            // Every footprint tile must exist and allow building. One missing or blocked tile
            // rejects the whole placement.
            foreach (var t in area)
            {
                var newTile = Map.GridMap.GetTile(t);
                if (newTile == null || !newTile.CanBuild())
                    return false;
            }

            var gridTileList = area.Select(t => Map.GridMap.GetTile(t)).ToList(); 

            // The required bonus must sit on at least one footprint tile. Bonuses on neighbouring
            // tiles do not count.
            if (DeckManager.Instance.CustomReqsActive && _activeBuildingCard != null &&
                _activeBuildingCard.reqBonus != Enums.TileBonusType.None)
            {
                if (!gridTileList.Any(t => t.Bonuses.Any(b => b.Type == _activeBuildingCard.reqBonus)))
                    return false;
            }

            // Per-side mode: each side that has a requirement must touch at least one structure of
            // the required type. With no side requirement set, sideReqMet stays false and the
            // placement is rejected.
            if (ActiveBuilding.setNeighborReqsForEachSide)
            {
                IEnumerable<Structure> newStructureList;
                IEnumerable<Structure> sideStructures;

                if (ActiveBuilding.downSideReq != Enums.StructureType.None)
                {
                    // Off-map side coordinates give null tiles, which become null structures
                    // through the null-conditional operator and are skipped by the Any test.
                    newStructureList = sideDown.Select(t => Map.GridMap.GetTile(t)).Select(ti => ti?.GetStructure());
                    sideStructures = newStructureList.ToList();

                    if (sideStructures.Any(structure =>
                            structure != null && structure.structureType == ActiveBuilding.downSideReq))
                        sideReqMet = true;
                    else
                        return false;
                }

                if (ActiveBuilding.rightSideReq != Enums.StructureType.None)
                {
                    newStructureList = sideRight.Select(t => Map.GridMap.GetTile(t)).Select(ti => ti?.GetStructure());

                    sideStructures = newStructureList.ToList();
                    if (sideStructures.Any(structure =>
                            structure != null && structure.structureType == ActiveBuilding.rightSideReq))
                        sideReqMet = true;
                    else
                        return false;
                }

                if (ActiveBuilding.upSideReq != Enums.StructureType.None)
                {
                    newStructureList = sideUp.Select(t => Map.GridMap.GetTile(t)).Select(ti => ti?.GetStructure());

                    sideStructures = newStructureList.ToList();
                    if (sideStructures.Any(structure =>
                            structure != null && structure.structureType == ActiveBuilding.upSideReq))
                        sideReqMet = true;
                    else
                        return false;
                }

                if (ActiveBuilding.leftSideReq != Enums.StructureType.None)
                {
                    newStructureList = sideLeft.Select(t => Map.GridMap.GetTile(t)).Select(ti => ti?.GetStructure());

                    sideStructures = newStructureList.ToList();

                    if (sideStructures.Any(structure =>
                            structure != null && structure.structureType == ActiveBuilding.leftSideReq))
                        sideReqMet = true;
                    else
                        return false;
                }

                return sideReqMet;
            }

            // In any-side mode, a requirement of None accepts the placement at once. Otherwise one
            // structure of the required type anywhere in the combined ring is enough.
            if (!ActiveBuilding.requiredNeighbors.Equals(Enums.StructureType.None))
            {
                foreach (var t in side)
                {
                    var structure = Map.GridMap.GetTile(t)?.GetStructure();
                    if (structure != null && structure.structureType == ActiveBuilding.requiredNeighbors)
                        return true;
                }
            }
            else
                return true;
            return false;
        }

        /// <summary>
        /// Redraws the preview for the hovered tile. It moves the ghost or box and tints it, sets
        /// the footprint bonus panel, and previews the card's bonus on neighbours. If there is no
        /// tile under the cursor, everything is hidden.
        /// </summary>
        private void UpdateHighlight()
        {
            var activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());
            if (activeTile == null)
            {
                MapManager.Instance.CloseAllHighlights();
                CloseHighlight();
                return;
            }

            if (_ghost == null)
            {
                var area = GridMap.GetTileArea(activeTile.Coordinate, ActiveBuilding.size.x, ActiveBuilding.size.y, GetDirection());
                _highlight.SetActive(true);
                // The box swaps its dimensions for Left and Right. Its local offset of half its
                // size puts its corner on the tile's world position. For example, size (2,3)
                // facing Left with a cell size of 1 gives a scale of (3, 0.2, 2) and a local
                // position of (1.5, 0, 1).
                float xMul = ActiveBuilding.size.x;
                float yMul = ActiveBuilding.size.y;
                var rotation = GetDirection();
                if (rotation is Enums.Direction.Left or Enums.Direction.Right)
                {
                    xMul = ActiveBuilding.size.y;
                    yMul = ActiveBuilding.size.x;
                }

                _highlightMesh.transform.localScale = new Vector3(xMul * Map.GridMap.GetCellSize(), 0.2f,
                    yMul * Map.GridMap.GetCellSize());
                _highlightMesh.transform.localPosition = new Vector3(xMul * Map.GridMap.GetCellSize() / 2, 0, 
                    yMul * Map.GridMap.GetCellSize() / 2);

                _highlight.transform.position =
                    GridMap.GetWorldPositionOfTile(Map.GetActiveCoordinate().x, Map.GetActiveCoordinate().y);

                _highlightMesh.material = CanBuild(area, activeTile) ?  _blue : _red;

            }
            else
            {
                var area = GridMap.GetTileArea(activeTile.Coordinate, ActiveBuilding.size.x, ActiveBuilding.size.y, GetDirection());
                var rotation = GetDirection();
                _ghost.SetActive(true);

                var rotatedOrigin = GridMap.GetRotatedOriginForStructure(rotation, ActiveBuilding);
                // Uses the same origin and angle math as BuildStructure, so the ghost matches the
                // final placement.
                _ghostParent.transform.position = GridMap.GetWorldPositionOfTile(Map.GetActiveCoordinate().x,
                                                     Map.GetActiveCoordinate().y) +
                                                 new Vector3(rotatedOrigin.x, 0, rotatedOrigin.y) *
                                                 Map.GridMap.GetCellSize();
                                                 _ghostParent.transform.eulerAngles = new Vector3(0, MapManager.GetDirectionAngle(rotation),
                                                     0);
                
                _ghostMesh.material = CanBuild(area, activeTile) ? _blue : _red;
            }

            // Sums bonuses under the footprint. counter is positive environment bonuses minus
            // negative ones, and safetyCounter counts safety bonuses. For example, 2 positive, 1
            // negative and 1 safety give counter 1 and safetyCounter 1.
            MapManager.Instance.CloseAllHighlights();
            var footprintTiles = GridMap.GetTileAreaAsTile(activeTile.Coordinate, ActiveBuilding.size.x,
                ActiveBuilding.size.y, GetDirection());
            var counter = 0;
            var safetyCounter = 0;
            foreach (var tile in footprintTiles)
            {
                counter += tile.Bonuses.Count(b => b is PositiveEnvironmentBonus);
                counter -= tile.Bonuses.Count(b => b is NegativeEnvironmentBonus);
                safetyCounter += tile.Bonuses.Count(b => b is SafetyBonus);
            }

            if (CanBuild(GridMap.GetTileArea(activeTile.Coordinate, ActiveBuilding.size.x, ActiveBuilding.size.y,
                    GetDirection()), activeTile))
            {
                // The footprint panel appears only for a valid placement with a card whose
                // population is above zero. It is raised to BaseHeight times the structure's
                // uiHeightMultiplier over the hovered tile's centre.
                switch (_activeBuildingCard != null && _activeBuildingCard.GetPopulation() > 0)
                {
                    case true:
                    {
                        _bonusUI.UpdateText(_activeBuildingCard.GetPopulation(), counter, safetyCounter, true); 
                        _bonusUI.gameObject.SetActive(true);
                        var tileCenter = GridMap.GetWorldPositionOfTileCenter(Map.GetActiveCoordinate().x,
                            Map.GetActiveCoordinate().y);
                        _bonusUI.transform.position = new Vector3(tileCenter.x, BonusUIPanel.BaseHeight * ActiveBuilding.uiHeightMultiplier, tileCenter.z);
                        break;
                    }
                    default:
                        _bonusUI.gameObject.SetActive(false);
                        break;
                }
            }
            else
                _bonusUI.gameObject.SetActive(false);
            // Previews the card's bonuses. Empty neighbour tiles are tinted with the bonus
            // colours, and populated neighbour structures get a panel showing what they would
            // receive.
            var bonus = _activeBuildingCard?.GetBonus();

            if (bonus != null)
            {
                var neighbors = GridMap.GetTileAreaNeighborsAsTile(activeTile.Coordinate, ActiveBuilding.size.x, 
                    ActiveBuilding.size.y, GetDirection(), true);
                foreach (var t in neighbors)
                    if (!t.Filled)
                        t.HighlightTile(bonus.Select(b => b.GetBonusColor()).ToArray());
                
                var structures = new List<Structure>();
                foreach (var t in neighbors)
                {
                    var neighborStructure = t.GetStructure();
                    if (neighborStructure != null && neighborStructure.Pop > 0)
                        structures.Add(neighborStructure);
                }

                // All cached neighbour panels are hidden before the validity check. An invalid
                // placement therefore shows no neighbour panels, though the tile tints set above
                // remain.
                foreach (var item in _bonusTexts)
                {
                    item.gameObject.SetActive(false);
                }

                if (!CanBuild(GridMap.GetTileArea(activeTile.Coordinate, ActiveBuilding.size.x, ActiveBuilding.size.y,
                        GetDirection()), activeTile))
                    return;
                var structs = new List<Structure>();
  
                // The first time a structure appears, its counters are reset and a panel is
                // created if it has none, so each structure gets one panel cached in UiText. Every
                // appearance adds one per bonus kind the card carries. For example, a safety card
                // whose neighbour appears twice gives an SBonus of 2.
                foreach (var s in structures)
                {
                    if (!structs.Contains(s))
                    {
                        s.PBonus = 0;
                        s.SBonus = 0;
                        s.NBonus = 0;
                        structs.Add(s);
                        if (s.UiText == null)
                        {
                            var instance = Object.Instantiate(_bonusUI);
                            _bonusTexts.Add(instance);
                            s.UiText = instance;
                        }
                    }

                    if (bonus.Any(b => b is PositiveEnvironmentBonus))
                        s.PBonus += 1;
                    if (bonus.Any(b => b is NegativeEnvironmentBonus))
                        s.NBonus += 1;
                    if (bonus.Any(b => b is SafetyBonus))
                        s.SBonus += 1;
                    
                    s.UpdateUIText();
                    // A neighbour panel shows only when at least one counter is above zero.
                    s.UiText.gameObject.SetActive(s.NBonus + s.SBonus + s.PBonus > 0);
                }
            }
        }

        /// <summary>
        /// Hides the ghost, the box and all bonus panels. Tile tints are left in place; they are
        /// cleared separately through CloseAllHighlights.
        /// </summary>
        private void CloseHighlight()
        {
            foreach (var item in _bonusTexts)
            {
                item.gameObject.SetActive(false);
            }
            _bonusUI.gameObject.SetActive(false);
            _ghost?.SetActive(false);
            _highlight.SetActive(false);
        }
    }
}
