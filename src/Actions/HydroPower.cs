/*
 * City upgrade that adds new CityResources(0, 1) and notifies listeners whenever a played building
 * card has negative water in its resource values. The play listener is registered on gain and on
 * load.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using Interfaces;
using ScriptableObjects;

namespace Actions
{
    public class HydroPower : CityUpgrade, ICardPlayEvent
    {
        public HydroPower(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            if (card.GetCardType() != CardType.Building) return;
            // The cast is safe only because of the type check above. Buildings with zero or
            // positive water return here.
            if (((BuildingCard)card).GetResource().water >= 0) return;
            Managers.ResourceManager.Instance.AddResource(new CityResources(0, 1));
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
