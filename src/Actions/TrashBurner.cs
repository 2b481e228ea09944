/*
 * Adds one Electricity and notifies for every card the hand manager reports as destroyed, whatever
 * the card is. The destroy listener is added on gain and again after load.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class TrashBurner : CityUpgrade, ICardDestroyEvent
    {
        public TrashBurner(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardDestroyListener(this);
        }

        public void OnCardDestroy(Card card)
        {
            ResourceManager.Instance.AddResource(CityResources.Electricity);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
