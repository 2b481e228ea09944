/*
 * City upgrade that, when gained, registers itself with the hand manager as a listener for card
 * discards.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects;

namespace Actions
{
    public class CantHoldAllThese : CityUpgrade, ICardDiscardEvent
    {
        public CantHoldAllThese(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardDiscardListener(this);
        }

        public void OnCardDiscard(Card card)
        {
        }
    }
}
