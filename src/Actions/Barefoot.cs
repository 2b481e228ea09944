/*
 * City upgrade that rewards discarding road cards: each road card discarded grants one random city
 * resource and notifies listeners. The discard listener is registered when the upgrade is gained
 * and registered again after loading.
 */
using CardSystem;
using Classes;
using Enums;
using Interfaces;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class Barefoot : CityUpgrade, ICardDiscardEvent
    {
        public Barefoot(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardDiscardListener(this);
        }

        public void OnCardDiscard(CardSystem.Cards.Card card)
        {
            // Discarded cards of any other type give nothing.
            if (card.GetCardType() != CardType.Road) return;
            Managers.ResourceManager.Instance.AddResource(CityResources.RandomOne());
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
