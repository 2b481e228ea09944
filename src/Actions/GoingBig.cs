/*
 * City upgrade that raises the cost of building cards by 3 and in return grants one random city
 * resource for every card drawn. When gained, it adjusts the cards already in hand, then listens
 * for gained and drawn cards. _changedCards records the adjusted cards.
 */
using System.Collections.Generic;
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class GoingBig : CityUpgrade, IGainCardEvent, IDrawCardEvent
    {
        private List<Card> _changedCards = new List<Card>();

        public GoingBig(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            foreach (var card in HandManager.Instance.Hand)
            {
                HandleCard(card);
            }

            DeckManager.Instance.AddDrawCardListener(this);
            HandManager.Instance.AddCardGainListener(this);
        }

        public void OnGainCard(Card card)
        {
            HandleCard(card);
        }

        private void HandleCard(Card c)
        {
            // Cards that are not buildings, and cards already in the list, are skipped, so a card
            // reached both by the initial hand pass and by a gain event is raised only once.
            if (c is not BuildingCard || _changedCards.Contains(c)) return;
            c.ChangeCostBy(3);
            _changedCards.Add(c);
        }

        public void OnDrawCard(Card card, bool additional)
        {
            // Every draw pays, whether it is regular or additional.
            ResourceManager.Instance.AddResource(Classes.CityResources.RandomOne());
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
