/*
 * Keeps a two-point discount on the hand card with the highest default cost while the hand holds
 * more than six cards, and takes it back when the hand shrinks to six or fewer. The hand is
 * re-checked on gain, on load and on every hand change. A single field tracks which card holds the
 * discount.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class MakeAList : CityUpgrade, IHandChangedEvent
    {
        private Card _changedCard;

        public MakeAList(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddHandChangedListener(this);
            HandleHand();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }

        public void OnHandChanged()
        {
            HandleHand();
        }

        private void HandleHand()
        {
            var handManager = HandManager.Instance;
            if (handManager.CardCount > 6)
            {
                var card = handManager.Hand[0];
                for (var i = 1; i < handManager.CardCount; i++)
                {
                    var c = handManager.Hand[i];
                    // Strict greater-than keeps the earliest card on ties; with default costs 3,
                    // 5, 5 the card at index 1 is chosen.
                    if (c.GetDefaultCost() > card.GetDefaultCost())
                        card = c;
                }

                // If a different card has become the costliest, this pass only returns the old
                // card's two points. The new card receives its -2 on the next hand change.
                if (_changedCard != null && _changedCard != card)
                {
                    _changedCard.ChangeCostBy(2);
                    _changedCard = null;
                }
                else if (_changedCard != card)
                {
                    card.ChangeCostBy(-2);
                    _changedCard = card;
                }
            }
            else if (_changedCard != null)
            {
                _changedCard.ChangeCostBy(2);
                _changedCard = null;
            }
        }
    }
}
