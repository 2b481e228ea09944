/*
 * Demolition cards skip the action card's cost states. Selecting sends the hand into the
 * destruction state for this slot. Playing resets the map, runs the action card's play, and then
 * forces the active hand state to end.
 */
using CardSystem.HandStates;
using GridSystem;
using JetBrains.Annotations;

namespace CardSystem.Cards
{
    public class DemolitionCard : ActionCard
    {
        public override void OnPlay()
        {
            MapManager.Instance.SetDefaultState();
            base.OnPlay();
            HandManager.Instance.ActiveStateForceOver();
        }

        public override void OnSelect()
        {
            var state = HandManager.Instance.DestructionState;
            state.Card = Slot;
            HandManager.Instance.ChangeState(state);
        }

        public override void OnUnSelect()
        {
            MapManager.Instance.SetDefaultState();
        }
    }
}
