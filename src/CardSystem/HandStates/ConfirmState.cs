/*
 * Holds the triggering card until the player confirms. The button, or the done button while it is
 * interactable, plays the card through the play state and returns to it. Clicking the same card
 * again cancels back to the play state without playing. Forcing the state over also resets that
 * card's look.
 */
using JetBrains.Annotations;
using UnityEngine.UI;

namespace CardSystem.HandStates
{
    public class ConfirmState : HandState
    {
        public CardSlot Card;
        private Button _button;

        public ConfirmState([NotNull] HandManager handManager, [NotNull] Button button) : base(handManager)
        {
            _button = button;
            _button.onClick.AddListener(() =>
            {
                handManager.PlayState.PlayCard();
                handManager.ChangeState(handManager.PlayState);
            });
        }

        public override void OnStateStart()
        {
            _button.gameObject.SetActive(true);
        }

        public override void OnStateOver()
        {
            _button.gameObject.SetActive(false);
        }

        public override bool HoldingCard()
        {
            // Always reports a held card, whatever Card holds.
            return true;
        }

        public override void OnCardRemoved(CardSlot slot)
        {
        }

        public override void OnForceOver()
        {
            _button.gameObject.SetActive(false);
            handManager.SetDefault(Card);
            handManager.ChangeState(handManager.PlayState);
        }

        public override void OnCardClicked(CardSlot slot)
        {
            // Clicks on other cards are ignored while waiting for confirmation.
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

        public override void OnDoneButton()
        {
            if (_button.interactable == false)
            {
                return;
            }

            // Invoking onClick runs the same listener the constructor added, so the done button
            // and the on-screen button act alike.
            _button.onClick.Invoke();
        }
    }
}
