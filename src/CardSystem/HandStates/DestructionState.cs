/*
 * Hand state for demolition. Entering it switches the map into its destroy state, and leaving it
 * or forcing it over sets the map back to default. It always reports a held card. Clicking the
 * stored slot again cancels back to the play state, while clicks on other cards and inspection do
 * nothing.
 */
using JetBrains.Annotations;

namespace CardSystem.HandStates
{
    public class DestructionState : HandState
    {
        public CardSlot Card;

        public DestructionState([NotNull] HandManager handManager) : base(handManager)
        {
        }

        public override void OnStateStart()
        {
            GridSystem.MapManager.Instance.ChangeState(GridSystem.MapManager.Instance.DestroyMapState);
        }

        public override void OnStateOver()
        {
            GridSystem.MapManager.Instance.SetDefaultState();
        }

        public override bool HoldingCard()
        {
            return true;
        }

        public override void OnCardRemoved(CardSlot slot)
        {
        }

        public override void OnForceOver()
        {
            handManager.SetDefault(Card);
            handManager.ChangeState(handManager.PlayState);
            GridSystem.MapManager.Instance.SetDefaultState();
        }


        public override void OnCardClicked(CardSlot slot)
        {
            if (slot != Card)
            {
                return;
            }

            handManager.SetDefault(slot);
            handManager.ChangeState(handManager.PlayState);
        }


        public override void OnCardInspecting(CardSlot slot)
        {
        }

        public override void OnInspectEnd(CardSlot slot)
        {
        }
    }
}
