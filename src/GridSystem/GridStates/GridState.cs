/*
 * Abstract base for grid interaction modes. Each mode receives start, active-tile, click, reset
 * and end callbacks, and holds the map, a navigation type and an optional UI panel.
 */
using GridSystem.Structures;
using UnityEngine;

namespace GridSystem.GridStates
{
    public abstract class GridState
    {
        protected readonly MapManager Map;
        public Enums.MapNavigationType MapNavigationType;
        
        private readonly GameObject _uiPanel;

        public abstract void OnStart();
        public abstract void OnActiveTileChanged();
        public abstract void OnStateOver();
        public abstract void OnLeftClick();
        public abstract void OnRightClick();
        public abstract void OnReset();

        protected GridState(MapManager map, GameObject uiPanel) {
            Map = map; _uiPanel = uiPanel;
        }

        /// <summary>
        /// Accepts every structure unless overridden; DestroyMapState limits it to structures that
        /// can be destroyed.
        /// </summary>
        public virtual bool BuildingSelectCondition(Structure structure) {
            return true;
        }

        public void SetPanelActive(bool active) {
            // A null panel, as DefaultState passes, makes this a no-op.
            if (_uiPanel == null) return;
            _uiPanel.SetActive(active);
        }
        
		public virtual  void OnLeftClickRelease() { }
		public virtual void OnLeftShoulder() { }
    }
}
