/*
 * For each played card of type Road, gives one money with a one-in-four chance and notifies. The
 * play listener is registered on gain and after load.
 */
using CardSystem;
using CardSystem.Cards;
using Enums;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UI;
using UnityEngine;
using UnityEngine.Events;

namespace Actions
{
    public class TollRoads : CityUpgrade, ICardPlayEvent
    {
        public TollRoads(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }


        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            // Because of short-circuiting, non-road cards return before any roll is made.
            // Random.Range(0, 4) yields 0 to 3, so only a roll of 0 pays.
            if (card.GetCardType() != CardType.Road || Random.Range(0, 4) != 0)
                return;

            ResourceManager.Instance.AddMoney(1);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
