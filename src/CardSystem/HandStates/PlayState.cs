/*
 * Default hand state, which selects and plays cards. A click first checks that the slot is
 * clickable. When custom requirements are on, it then checks every registered play condition and
 * the card's own requirements, and finally the player's money; lacking money also shakes and tints
 * the card. A valid click selects the card and calls its OnSelect, which may start a map or hand
 * state, and clicking the selected card again unselects it. PlayCard plays the selected or last
 * selected card, then handles discard, spends money, fires the hand events and destroys the card
 * when required.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem.Cards;
using DG.Tweening;
using Interfaces;
using Enums;
using GridSystem;
using Managers;
using UnityEngine;

namespace CardSystem.HandStates
{
    public class PlayState : HandState
    {
        private readonly List<ICardPlayCondition> _cardPlayConditions = new List<ICardPlayCondition>();
        private CardSlot _selectedSlot;
        /// <summary>
        /// OnStateStart clears only _selectedSlot and leaves this field set, so PlayCard can still
        /// find the card when another hand state triggers the play.
        /// </summary>
        private CardSlot _lastSelectedSlot;

        public void AddCardPlayCondition(ICardPlayCondition cardPlayCondition)
        {
            _cardPlayConditions.Add(cardPlayCondition);
        }

        public void RemoveCardPlayCondition(ICardPlayCondition cardPlayCondition)
        {
            _cardPlayConditions.Remove(cardPlayCondition);
        }

        public bool Playable(Card card, bool notifyEnable = true)
        {
            // Every condition must pass; with none registered, the card counts as playable.
            return _cardPlayConditions.All(cardPlayCondition => cardPlayCondition.Playable(card, notifyEnable));
        }

        public PlayState(HandManager handManager) : base(handManager)
        {
        }

        public override void OnStateStart()
        {
            _selectedSlot = null;
        }

        public override void OnStateOver()
        {
            MapManager.Instance.ChangeState(MapManager.Instance.DefaultState);
        }

        public override bool HoldingCard()
        {
            return _selectedSlot != null;
        }

        public override void OnCardClicked(CardSlot cardSlot)
        {
            if (!cardSlot.clickable)
            {
                return;
            }

            if (DeckManager.Instance.CustomReqsActive)
            {
                // Any single failing condition blocks the click. The conditions are asked with
                // notify on, and the card's own requirements are checked after them.
                if (_cardPlayConditions.Any(cardPlayCondition => !cardPlayCondition.Playable(cardSlot.card, true))
                    || !cardSlot.card.Playable())
                {
                    SoundManager.Instance.PlayClip(SoundManager.Instance.errorSound, 1);
                    return;
                }
            }

            if (ResourceManager.Instance.HaveMoney(cardSlot.card.GetCost()) == false)
            {
                SoundManager.Instance.PlayClip(SoundManager.Instance.errorSound, 1);
                var t = cardSlot.card.transform;
                var image = cardSlot.card.image;

                // Running tweens are rewound and killed first, so repeated clicks start from the
                // original colour and position instead of stacking shakes.
                image.DORewind();
                image.transform.DORewind();
                
                image.DOKill();
                image.transform.DOKill();

                image.DOColor(Color.red, 0.1f).OnComplete(() =>
                {
                    image.DOColor(Color.white, 0.1f);
                });
                image.transform.DOShakePosition(0.2f, 0.1f, 7, 30);
                t.DOShakePosition(0.1f, 0.35f, 3, 50);

                return;
            }

            if (_selectedSlot != null)
            {
                // The previous selection's look is reset before either unselecting it or switching
                // to the new card.
                handManager.SetDefault(_selectedSlot);
                if (_selectedSlot == cardSlot)
                {
                    _selectedSlot = null;
                    _lastSelectedSlot = null;
                    MapManager.Instance.ChangeState(MapManager.Instance.DefaultState);
                    return;
                }
            }

            _selectedSlot = cardSlot;
            _lastSelectedSlot = _selectedSlot;
            handManager.SetSelected(cardSlot);
            cardSlot.card.OnSelect();
        }


        public override void OnForceOver()
        {
            if (_selectedSlot != null)
            {
                handManager.SetDefault(_selectedSlot);
            }

            _selectedSlot = null;
            MapManager.Instance.ChangeState(MapManager.Instance.DefaultState);
        }

        public override void OnCardInspecting(CardSlot slot)
        {
            if (_selectedSlot != slot)
            {
                handManager.SetHighlighted(slot);
            }
        }

        public override void OnInspectEnd(CardSlot slot)
        {
            if (_selectedSlot != slot)
            {
                handManager.SetDefault(slot);
            }
        }

        public override void OnCardRemoved(CardSlot slot)
        {
            // A removed card is cleared from both fields, so PlayCard cannot play a card that has
            // left the hand.
            if (slot == _selectedSlot)
            {
                _selectedSlot = null;
            }

            if (slot == _lastSelectedSlot)
            {
                _lastSelectedSlot = null;
            }
        }

        public void PlayCard()
        {
            // Falls back on the last selection when the current one has been cleared.
            var selectedSlot = _selectedSlot != null ? _selectedSlot : _lastSelectedSlot;
            if (selectedSlot == null)
            {
                return;
            }

            var card = selectedSlot.card;

            // OnPlay runs before the discard and the payment, so its effects run while the card is
            // still in the hand.
            card.OnPlay();

            if (card.GetDestroyType() == DestroyType.OnDiscard)
            {
                handManager.DiscardCard(card, true);
                card.GetComponent<Animator>().Play("Card-Played");
            }

            // GetCost is read again here, so the money spent reflects any cost change made during
            // OnPlay.
            ResourceManager.Instance.SpendMoney(card.GetCost());
            MapManager.Instance.ChangeState(MapManager.Instance.DefaultState);

            _selectedSlot = null;
            _lastSelectedSlot = null;

            handManager.CardPlayEvents(card);
            handManager.UpdateSlotsPosition();

            // Sticky cards are destroyed after play whatever their destroy type, so a sticky card
            // with OnDiscard is discarded and then destroyed.
            if (card.GetDestroyType() == DestroyType.OnCardPlay || card.Sticky)
            {
                DeckManager.Instance.DestroyCard(card);
            }
        }
    }
}
