/*
 * Lowers the cost of every BuildingCard by one, both those already in hand when the upgrade is
 * gained or loaded and each one gained later. The list of changed cards prevents a second discount
 * when the hand sweep and a gain callback see the same card.
 */
using System.Collections.Generic;
using CardSystem;
using CardSystem.Cards;
using Enums;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class Looting : CityUpgrade, IGainCardEvent
    {
        private readonly List<Card> _changedCards = new List<Card>();

        public Looting(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            // Only a fresh gain raises this red alert. Load repeats the listener registration and
            // the sweep, but not the alert.
            AlertManager.Instance.GainRedAlert(RedAlertType.None, RedAlertReason.Pick);
            var handManager = HandManager.Instance;
            handManager.AddCardGainListener(this);
            foreach (var card in handManager.Hand)
            {
                HandleCard(card);
            }
        }

        public void OnGainCard(Card card)
        {
            HandleCard(card);
        }

        private void HandleCard(Card card)
        {
            if (!(card is BuildingCard) || _changedCards.Contains(card)) return;
            card.ChangeCostBy(-1);
            _changedCards.Add(card);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            var handManager = HandManager.Instance;
            handManager.AddCardGainListener(this);
            foreach (var card in handManager.Hand)
            {
                HandleCard(card);
            }
        }
    }
}
