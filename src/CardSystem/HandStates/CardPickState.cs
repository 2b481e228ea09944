/*
 * Base for hand states in which the player picks other cards in the hand before the triggering
 * card is played. SetSettings fixes the triggering slot, which cannot be picked, the number of
 * picks required and an optional card type filter. Clicks toggle picks up to that limit, and the
 * confirm button becomes interactable only once the limit is reached. Confirming applies the
 * subclass action to each pick, then plays the triggering card through the play state and returns
 * to it. Clicking the triggering slot again, or forcing the state over, cancels without playing.
 */
using System.Collections.Generic;
using Enums;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace CardSystem.HandStates
{
    public abstract class CardPickState : HandState
    {
        private readonly List<CardSlot> _selectedSlots = new List<CardSlot>();
        protected abstract void SelectedCardOnButtonEvent(CardSlot cardSlot);

        private bool _specifiedCardActive;
        private CardType _type;
        /// <summary>
        /// Overwritten by SetSettings, which ActionCard calls before switching to the state.
        /// </summary>
        private int _limit = 4;
        private CardSlot _excludeCard;

        private readonly Button _button;

        protected CardPickState([NotNull] HandManager handManager, [NotNull] Button button) : base(handManager)
        {
            _button = button;
            _button.onClick.AddListener(ButtonEvent);
        }

        public void SetSettings(CardSlot slot, int limit, bool specifiedCardTypeActive, CardType specifiedType)
        {
            _excludeCard = slot;
            _limit = limit;
            _specifiedCardActive = specifiedCardTypeActive;
            _type = specifiedType;
        }

        public override void OnStateStart()
        {
            _button.gameObject.SetActive(true);
            // The button starts disabled and stays so until UpdateButton sees enough picks.
            _button.interactable = false;
        }

        public override void OnStateOver()
        {
            // The loop runs over a copy because UnSelect removes slots from _selectedSlots, and
            // changing a list during a foreach over it throws.
            var selectedCopy = new List<CardSlot>(_selectedSlots);
            _button.gameObject.SetActive(false);
            foreach (var slot in selectedCopy)
            {
                UnSelect(slot);
            }

            _selectedSlots.Clear();
            _excludeCard = null;
        }

        public override bool HoldingCard()
        {
            // A held card is reported while the triggering slot is set, even when nothing has been
            // picked.
            return _selectedSlots.Count > 0 || _excludeCard != null;
        }

        public override void OnForceOver()
        {
            var selectedCopy = new List<CardSlot>(_selectedSlots);

            _button.gameObject.SetActive(false);
            foreach (var slot in selectedCopy)
            {
                UnSelect(slot);
            }

            // Unlike OnStateOver, a forced end also resets the triggering card's look and returns
            // the hand to the play state itself.
            UnSelect(_excludeCard);
            handManager.SetDefault(_excludeCard);

            handManager.ChangeState(handManager.PlayState);
            _selectedSlots.Clear();
            _excludeCard = null;
        }

        public override void OnCardClicked(CardSlot slot)
        {
            // Clicking the triggering card again cancels the pick and goes back to the play state
            // without playing it.
            if (slot == _excludeCard)
            {
                UnSelect(slot);
                handManager.SetDefault(slot);
                handManager.ChangeState(handManager.PlayState);
                return;
            }

            // Sticky cards are refused unless the subclass allows them; the base rule allows none.
            if (slot.card.Sticky && !AdditionalStickyCondition(slot.card))
            {
                return;
            }

            if (_specifiedCardActive && slot.card.GetCardType() != _type)
            {
                return;
            }

            if (!AdditionalSelectCondition(slot.card))
            {
                return;
            }

            // A second click on a picked card unpicks it, which can disable the button again.
            if (_selectedSlots.Contains(slot))
            {
                UnSelect(slot);
                UpdateButton();
                return;
            }

            // Picks beyond the limit are ignored: with limit 2 and two picks, clicking a third
            // card does nothing.
            if (_selectedSlots.Count < _limit)
            {
                Select(slot);
                UpdateButton();
            }
        }

        public override void OnCardInspecting(CardSlot slot)
        {
            if (slot == _excludeCard)
            {
                return;
            }

            if (!_selectedSlots.Contains(slot))
            {
                handManager.SetHighlighted(slot);
            }
        }

        public override void OnInspectEnd(CardSlot slot)
        {
            if (slot == _excludeCard)
            {
                return;
            }

            if (!_selectedSlots.Contains(slot))
            {
                handManager.SetDefault(slot);
            }
        }

        public override void OnCardRemoved(CardSlot slot)
        {
            if (_selectedSlots.Contains(slot))
            {
                _selectedSlots.Remove(slot);
                UpdateButton();
            }
        }

        private void UpdateButton()
        {
            // The button is interactable only at the limit: with limit 2, one pick leaves it off
            // and the second turns it on.
            _button.interactable = _limit <= _selectedSlots.Count;
        }

        private void ButtonEvent()
        {
            var selectedCopy = new List<CardSlot>(_selectedSlots);
            foreach (var slot in selectedCopy)
            {
                SelectedCardOnButtonEvent(slot);
            }

            _selectedSlots.Clear();

            // The triggering card is played only after every pick has been handled; PlayCard uses
            // the play state's selected slot, or its last selected one.
            handManager.PlayState.PlayCard();
            handManager.ChangeState(handManager.PlayState);
        }

        protected virtual bool AdditionalSelectCondition(Cards.Card card)
        {
            return true;
        }

        protected virtual bool AdditionalStickyCondition(Cards.Card card)
        {
            // By default sticky cards cannot be picked; DiscardState overrides this rule.
            return false;
        }

        private void UnSelect(CardSlot slot)
        {
            _selectedSlots.Remove(slot);
            handManager.SetDefault(slot);
        }

        private void Select(CardSlot slot)
        {
            _selectedSlots.Add(slot);
            handManager.SetSelected(slot);
        }

        public override void OnDoneButton()
        {
            // The done button is ignored until the limit is met, which is the same gate as the
            // on-screen button.
            if (_button.interactable == false)
            {
                return;
            }

            ButtonEvent();
        }
    }
}
