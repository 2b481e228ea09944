/*
 * City upgrade that resets the trouble meter and notifies listeners whenever a quest card is
 * played; other card types are ignored. The play listener is registered on gain and again on load.
 */
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using Classes;
using Enums;
using Interfaces;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class ForThePeople : CityUpgrade, ICardPlayEvent
    {
        public ForThePeople(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            if(card.GetCardType() != CardType.Quest) return;
            CityEventsManager.Instance.ResetTroubleMeter();
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
