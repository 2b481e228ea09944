/*
 * Grid state for removing structures. As the active tile moves, a box highlight outlines the whole
 * footprint of the structure that can be destroyed there, and a left click destroys it and
 * completes the card being played through HandManager's PlayState. Destruction clears the tile's
 * linked bonuses, drops the structure from MapManager's PlacedBuildings, resets the tile group and
 * plays a shredder animation chosen by footprint area. The static systemDestroy flag widens what
 * may be destroyed until the state ends or resets.
 */
using CardSystem;
using CardSystem.Cards;
using DG.Tweening;
using Enums;
using GridSystem.Structures;
using Managers;
using UnityEngine;

namespace GridSystem.GridStates
{
    public class DestroyMapState : GridState
    {
        private readonly GameObject _highlight;
        private readonly MeshRenderer _highlightMesh;

        /// <summary>
        /// When set, CanDestroy accepts any tile with a structure, skipping the placed-building and
        /// road checks; it is cleared whenever this state ends or resets.
        /// </summary>
        public static bool systemDestroy;
        private readonly Material _material;
        /// <summary>
        /// The shredder prefabs are static, so each new instance overwrites the ones the animated
        /// path uses. The constructor reads indices 0 to 2 of the array.
        /// </summary>
        private static GameObject _shredder1X1;
        private static GameObject _shredder2X1;
        private static GameObject _shredder2X2;

        public DestroyMapState(MapManager map, GameObject uiPanel, GameObject highlight, Material material, GameObject[] shredders) : base(map, uiPanel)
        {
            _highlight = highlight;
            _material = material;
            _highlightMesh = highlight.GetComponentInChildren<MeshRenderer>();
            _shredder1X1 = shredders[0];
            _shredder2X1 = shredders[1];
            _shredder2X2 = shredders[2];

            MapNavigationType = MapNavigationType.Building;
        }
        
        public override void OnStart() {
            _highlightMesh.material = _material;
        }
        
        public override void OnActiveTileChanged() {
            UpdateHighlight();
        }
        
        public override void OnStateOver() {
            CloseHighlight();
            systemDestroy = false;
        }

        public override bool BuildingSelectCondition(Structure structure) {
            return CanDestroy(structure.BaseTile);
        }

		public override void OnLeftClick() {
            Tile activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());
            if (!CanDestroy(activeTile)) return;
            
            // A click can land on a non-base tile of a multi-tile structure, which holds no
            // Structure itself, so the base tile is used. Afterwards the tile is empty, so
            // UpdateHighlight hides the box.
            DestroyBuilding(activeTile.Structure != null ? activeTile : activeTile.GetBaseTile());
            HandManager.Instance.PlayState.PlayCard();
            UpdateHighlight();
        }

        public override void OnRightClick() { }
        public override void OnReset() {
            systemDestroy = false;
            CloseHighlight();
        }

        private static void DestroyBuilding(Tile baseTile) {
            baseTile.ClearLinkedBonuses();
            
            Structure structure = baseTile.Structure;
            int size = baseTile.Structure.size.x * baseTile.Structure.size.y;
            if (MapManager.Instance.PlacedBuildings.Contains(structure)) MapManager.Instance.PlacedBuildings.Remove(structure);

            // The prefab is picked by footprint area: 4 or more uses 2x2, 2 or 3 uses 2x1, 1 uses
            // 1x1.
            GameObject shredder =
                size >= 4
                    ? _shredder2X2
                    : (size >= 2 ? _shredder2X1 : _shredder1X1);
            
            SoundManager.Instance.PlayClip(SoundManager.Instance.shredder);
            // The tile is reset right after the tween starts rather than when it finishes, so the
            // grid is free again while the squash, lift and shredder animations still play.
            structure.transform.DOScaleX(0.1f, 1f).OnComplete(() => {
                GameObject shredderAnim = Object.Instantiate(shredder);
                shredderAnim.transform.position = structure.transform.position;
                shredderAnim.transform.rotation = structure.transform.rotation;
                shredderAnim.GetComponent<Animator>().Play("ShredderAnim");
                structure.transform.DOMoveY(2, 1);
                Object.Destroy(structure.gameObject, 1.3f);
                Object.Destroy(shredderAnim.gameObject, 1.6f);
            });

            baseTile.ResetTileAndGroup();
        }
        
        /// <summary>
        /// Public entry point. With withAnim true it resolves to the private single-argument
        /// overload; otherwise it removes the structure object at once, with no sound or shredder.
        /// </summary>
        public static void DestroyBuilding(Tile baseTile, bool withAnim = true) {
            baseTile.ClearLinkedBonuses();

	        if (withAnim) {
                DestroyBuilding(baseTile);
		        return;
	        }
	        
            Structure structure = baseTile.Structure;
            if (MapManager.Instance.PlacedBuildings.Contains(structure)) MapManager.Instance.PlacedBuildings.Remove(structure);
            
            Object.Destroy(structure.gameObject);
            baseTile.ResetTileAndGroup();
        }
        
        private void UpdateHighlight() {
	        Tile activeTile = Map.GridMap.GetTile(Map.GetActiveCoordinate());

			if (!CanDestroy(activeTile)) {
				CloseHighlight();
				return;
			}
	        
            Tile tile = activeTile.Structure is not null ? activeTile : activeTile.GetBaseTile();
			Structure structure = tile.Structure;
			// Left and Right facing swap the footprint axes: a 2x1 structure facing Left gets a
			// box 1 cell long and 2 cells wide.
			float lenghtValue = structure.size.x, widthValue = structure.size.y;
			Direction dir = structure.Direction;
			if(dir == Direction.Left || dir == Direction.Right) {
				lenghtValue = structure.size.y;
			    widthValue = structure.size.x;
			}

			_highlight.SetActive(true);
			Transform highlightBox = _highlight.transform.GetChild(0);
			highlightBox.transform.localScale = new Vector3(lenghtValue * Map.GridMap.GetCellSize(), 5, widthValue * Map.GridMap.GetCellSize());
			// The box is offset by half its size so that its corner sits on the base tile's world
			// position. With cell size 2 and a 2x1 footprint, it is 4 by 2 units and 5 high,
			// centred at (2, 2.5, 1).
			highlightBox.transform.localPosition = new Vector3(lenghtValue * Map.GridMap.GetCellSize() / 2, 2.5f, widthValue * Map.GridMap.GetCellSize() / 2);
			_highlight.transform.position = GridMap.GetWorldPositionOfTile(tile.Coordinate.x, tile.Coordinate.y);
        }
        
        private void CloseHighlight() {
            _highlight.SetActive(false);
        }

        private static bool CanDestroy(Tile tile) {
            if (tile == null || tile.GetStructure() == null) return false;
            
            if (systemDestroy) return true;

            // Outside system destroy, only structures recorded in PlacedBuildings that are not
            // roads can be removed.
            if (tile.GetStructure() == null ||
                !MapManager.Instance.PlacedBuildings.Contains(tile.GetStructure()) ||
                tile.GetStructure().structureType == StructureType.Road)
                return false;

        	if (tile.Structure is null) {
                Tile baseTile = tile.GetBaseTile();
        		return baseTile != null && baseTile.Structure is not null;
        	}
            return true;
        }
    }
}
