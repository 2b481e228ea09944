/*
 * Base for the hand's input states. Each state holds the hand manager and receives card clicks,
 * inspection start and end, card removal, forced ends and the done button. Start, over and done do
 * nothing by default; every state must supply the other handlers.
 */
using JetBrains.Annotations;

namespace CardSystem.HandStates
{
    public abstract class HandState
    {
        protected readonly HandManager handManager;

        protected HandState([NotNull] HandManager handManager)
        {
            this.handManager = handManager;
        }

        public virtual void OnStateStart()
        {
        }

        public virtual void OnStateOver()
        {
        }

        public abstract bool HoldingCard();
        public abstract void OnCardRemoved(CardSlot slot);
        public abstract void OnForceOver();

        public abstract void OnCardClicked(CardSlot slot);
        public abstract void OnCardInspecting(CardSlot slot);
        public abstract void OnInspectEnd(CardSlot slot);
        public virtual void OnDoneButton()
        {
        }
    }
}
