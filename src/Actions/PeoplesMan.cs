/*
 * Lowers the cost of every QuestCard by two. It sweeps the hand on gain or load and then handles
 * each card gained afterwards. Cards already changed are kept in a list, so the sweep and later
 * gain callbacks never discount the same card twice.
 */
using System.Collections.Generic;
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class PeoplesMan : CityUpgrade, IGainCardEvent
    {
        private readonly List<Card> _changedCards = new List<Card>();

        public PeoplesMan(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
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
            // Cards that are not quest cards pass through unchanged.
            if (!(card is QuestCard) || _changedCards.Contains(card)) return;
            card.ChangeCostBy(-2);
            _changedCards.Add(card);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
