/*
 * Idle grid state with no UI panel and a no-op for every callback, so input on the map does
 * nothing while it is active.
 */
namespace GridSystem.GridStates
{
    public class DefaultState : GridState
    {
        public DefaultState(MapManager map) : base(map, null) { }

        public override void OnStart() { }
        public override void OnActiveTileChanged() { }
        public override void OnStateOver() { }
        public override void OnLeftClick() { }
        public override void OnRightClick() { }
        public override void OnReset() { }
    }
}
