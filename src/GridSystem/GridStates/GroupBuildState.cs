/*
 * Grid state that places the structure passed as road over a rectangular block of tiles in one
 * play; the block is 3 by 2 unless SetSize changes it. The active tile anchors the block and the
 * direction rotates it, while a highlight shows the block blue when it can be built and red
 * otherwise. Building happens on left click or on left-click release, and each successful build
 * completes the card through HandManager's PlayState; a release that cannot build ends the active
 * state instead.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Enums;
using GridSystem.Structures;
using Managers;
using UnityEngine;

namespace GridSystem.GridStates
{
    public class GroupBuildState : GridState
    {
        private readonly GameObject _highlight;
        private readonly MeshRenderer _highlightMesh;

        private readonly Material _red;
        private readonly Material _blue;

        private Direction _direction;
        private Vector2Int _size;
        private readonly Structure _activeBuilding;
        private readonly BuildState _buildState;
        
        public GroupBuildState(MapManager map, GameObject uiPanel, BuildState buildState, GameObject highlight, Material red, Material blue, Structure road) : base(map, uiPanel)
        {
            _buildState = buildState;
            _highlight = highlight;
            _highlightMesh = _highlight.GetComponentInChildren<MeshRenderer>();
            _red = red;
            _blue = blue;
            _activeBuilding = road;
            SetSize(new Vector2Int(3, 2));
        }
        
        public override void OnStart() { }
        
        public override void OnActiveTileChanged() {
            UpdateHighlight();
        }

        public override void OnStateOver() {
            CloseHighlight();
        }

        public override void OnLeftClick()
        {
            Tile activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());

            if (activeTile == null)
            {
                CloseHighlight();
                return;
            }

            List<Vector2Int> area = GridMap.GetTileArea(activeTile.Coordinate, _size.x, _size.y, GetDirection());
            if (!CanBuild(area, activeTile)) return;
            
            Build(area);
            HandManager.Instance.PlayState.PlayCard();
        }

        public override void OnLeftClickRelease()
        {
	        // When the last released object was a card, the release is ignored and the state stays
	        // active.
	        if (MapManager.Instance.LastReleaseObjectIsCard) return;
	        
	        Tile activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());

            if (activeTile == null)
            {
                CloseHighlight();
                return;
            }
	        
            List<Vector2Int> area = GridMap.GetTileArea(activeTile.Coordinate, _size.x, _size.y, GetDirection());
            if (CanBuild(area, activeTile))
            {
                Build(area);
                HandManager.Instance.PlayState.PlayCard();
            	return;
            }
            
            // A release over a spot that cannot be built ends the active state instead of waiting
            // for another click.
            HandManager.Instance.ActiveStateForceOver();
        }
        
        public override void OnRightClick() {
            _direction = MapManager.ChangeDirectionToRight(_direction);
            UpdateHighlight();
        }
        
        public override void OnLeftShoulder() {
            _direction = MapManager.ChangeDirectionToLeft(_direction);
            UpdateHighlight();
        }
        
        public override void OnReset() {
            // Reset restores the Down direction, so each new use starts unrotated.
            _direction = Direction.Down;
            CloseHighlight();
        }

        public void SetSize(Vector2Int value) {
            _size = value;
        }
        
        private Direction GetDirection() {
            return _direction;
        }
        
        private void Build(IEnumerable<Vector2Int> area) {
            foreach (Vector2Int vec in area) {
                Tile tile = Map.GridMap.GetTile(vec);
                // Each coordinate is passed through the shared BuildState as its own one-tile
                // group, so the block becomes separate structures rather than one multi-tile
                // structure.
                _buildState.BuildStructure(tile, vec, new List<Vector2Int> { vec }, _activeBuilding, false);
            }
            UpdateHighlight();
        }
        
        private bool CanBuild(IEnumerable<Vector2Int> area, Tile tile) {
            List<Vector2Int> neighbors = GridMap.GetTileAreaNeighbors(tile.Coordinate, _size.x, _size.y, GetDirection());
            
            // Every tile of the block must exist on the map and accept building; one missing or
            // blocked tile rejects the whole block.
            if (area.Select(t => Map.GridMap.GetTile(t)).Any(ti => ti == null || !ti.CanBuild())) return false;

            // If the structure requires neighbors, at least one tile bordering the block must hold
            // a structure of that type. With None, any free block is accepted.
            if (!_activeBuilding.requiredNeighbors.Equals(StructureType.None)) {
                foreach (Vector2Int vec in neighbors) {
                    Structure structure = Map.GridMap.GetTile(vec)?.GetStructure();
                    if (structure is not null && structure.structureType == _activeBuilding.requiredNeighbors) {
                        return true;
                    }
                }
            } else {
                return true;
            }

            return false;
        }
        
        private void UpdateHighlight()
        {
            Tile activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());
            if (activeTile == null)
            {
                CloseHighlight();
                return;
            }

            List<Vector2Int> area = GridMap.GetTileArea(activeTile.Coordinate, _size.x, _size.y, GetDirection());
            _highlight.SetActive(true);

			float lenghtValue = _size.x, widthValue = _size.y;
			Direction dir = GetDirection();
			// Left and Right swap the axes, so the default 3x2 block facing Left is 2 cells long
			// and 3 cells wide.
			if(dir == Direction.Left || dir == Direction.Right) {
				lenghtValue = _size.y;
				widthValue = _size.x;
			}
			
			_highlightMesh.transform.localScale = new Vector3(lenghtValue * Map.GridMap.GetCellSize(), 0.2f, widthValue * Map.GridMap.GetCellSize());
            _highlightMesh.transform.localPosition = new Vector3(lenghtValue * Map.GridMap.GetCellSize()/2,  0, widthValue * Map.GridMap.GetCellSize()/2);
            _highlight.transform.position = GridMap.GetWorldPositionOfTile(Map.GetActiveCoordinate().x, Map.GetActiveCoordinate().y);
            // Recomputing CanBuild here keeps the colour current after rotations, moves and
            // builds.
            _highlightMesh.material = CanBuild(area, activeTile) ? _blue : _red;
        }
        
        private void CloseHighlight()
        {
            _highlight.SetActive(false);
        }
    }
}
