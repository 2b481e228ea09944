/*
 * Action cards read an ActionCardInfo when initialized and, when selected, decide how any extra
 * cost is collected before the card is played. DirectPlay, and any cost type not listed, plays the
 * card at once through the play state. Confirm, DiscardCard, DestroyCard and DuplicateCard instead
 * switch HandManager to a matching state. Each is given the card's slot, and the three picking
 * states also get the count and optional card type filter from the cost. Playing fires the on-play
 * events, then spins the coin panel only when the info marks the card as a coin flip.
 */
using CardSystem.HandStates;
using ScriptableObjects.CardInfos;
using UI;
using UnityEngine.Events;

namespace CardSystem.Cards
{
    public class ActionCard : Card
    {
        private ActionCardInfo _actionCardInfo;

        public override void InitializeCard(CardInfo cInfo)
        {
            base.InitializeCard(cInfo);
            // The direct cast throws if the info is not an ActionCardInfo or a type derived from
            // it.
            _actionCardInfo = (ActionCardInfo)cInfo;


            UpdateCardUI();
        }

        public override void OnPlay()
        {
            GetOnPlayEvents()?.Invoke();
            if (!_actionCardInfo.isCoinFlip)
            {
                return;
            }

            CoinFlipPanel.Instance.SpinCoin(this);
        }

        /// <summary>
        /// Returns the head event first and the tail event second, both taken straight from the
        /// card info.
        /// </summary>
        public (UnityEvent, UnityEvent) GetCoinFlipActions()
        {
            return (_actionCardInfo.head, _actionCardInfo.tail);
        }

        public Classes.CustomCost GetCustomCost()
        {
            return _actionCardInfo.customCost;
        }

        public override void OnSelect()
        {
            var customCost = GetCustomCost();
            // DirectPlay changes no hand state; the play state plays its selected slot, or the
            // last selected one if that is cleared.
            if (customCost.type == Enums.BeforePlayAction.DirectPlay)
            {
                HandManager.Instance.PlayState.PlayCard();
                return;
            }

            switch (customCost.type)
            {
                case Enums.BeforePlayAction.Confirm:
                    var stateConfirm = HandManager.Instance.ConfirmState;
                    stateConfirm.Card = Slot;
                    HandManager.Instance.ChangeState(stateConfirm);
                    break;
                case Enums.BeforePlayAction.DiscardCard:
                    var stateDiscard = HandManager.Instance.DiscardState;
                    stateDiscard.SetSettings(Slot, customCost.count, customCost.specifiedCard, customCost.specifiedType);
                    HandManager.Instance.ChangeState(stateDiscard);
                    break;
                case Enums.BeforePlayAction.DestroyCard:
                    var stateDestroy = HandManager.Instance.DestroyState;
                    stateDestroy.SetSettings(Slot, customCost.count, customCost.specifiedCard, customCost.specifiedType);
                    HandManager.Instance.ChangeState(stateDestroy);
                    break;
                case Enums.BeforePlayAction.DuplicateCard:
                    var stateDuplicate = HandManager.Instance.DuplicateState;
                    stateDuplicate.SetSettings(Slot, customCost.count, customCost.specifiedCard, customCost.specifiedType);
                    HandManager.Instance.ChangeState(stateDuplicate);
                    break;
                default:
                    HandManager.Instance.PlayState.PlayCard();
                    break;
            }
        }

        public override void OnUnSelect()
        {
        }
    }
}
