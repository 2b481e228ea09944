/*
 * Adds one Safety and notifies whenever a played card's current cost is above six; a cost of 7
 * qualifies and 6 does not. Listening starts on gain and after load.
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
    public class SafetyPlans : CityUpgrade, ICardPlayEvent
    {
        public SafetyPlans(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            if (card.GetCost() <= 6) return;
            ResourceManager.Instance.AddResource(CityResources.Safety);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
