/*
 * On start, picks a random Quest card from the full card list, creates a fresh card from its id
 * and adds it to the hand.
 */
using Classes;
using ScriptableObjects.CardInfos;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.BadConditions.Disasters
{
    public class PeoplesWill : Disaster
    {
        public PeoplesWill(DisasterInfo disasterInfo) : base(disasterInfo) { }
        
        public override void OnStart()
        {
            var quest = CardSystem.DeckManager.Instance.AllCards.FindCards(Enums.CardType.Quest).PickRandom();
            CardSystem.HandManager.Instance.AddCard(CardSystem.DeckManager.Instance.CreateCard(quest.id), true);
        }
    }
}
