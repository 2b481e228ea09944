/*
 * Static card effects, each forwarding to the HandManager, DeckManager, ResourceManager or
 * RunManager singleton. Methods that take a count repeat one single-step manager call that many
 * times, so a count of zero or less does nothing. The class holds no state of its own, so every
 * effect acts on whatever hand, deck and discard pile the managers hold at that moment.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using Managers;
using ScriptableObjects.CardInfos;
using System;
using System.Linq;
using UnityEngine;

namespace Events
{
	public class CardActions : MonoBehaviour
	{
		public static void DiscardHand() {
			HandManager.Instance.DiscardHand();
		}
		
		public static void DestroyHand() {
			HandManager.Instance.DestroyHand(false);
		}
		
		public static void DiscardCard(int count) {
			// All is true for an empty hand too, so an empty hand, or one holding only QuestCard
			// instances, discards nothing.
			if (HandManager.Instance.Hand.All(c => c is QuestCard)) return;
			
			for (int i = 0; i < count; i++)
			{
				HandManager.Instance.DiscardCard();
			}
		}

		public static void DrawCards(int count) {
			for (int i = 0; i < count; i++)
			{
				DeckManager.Instance.DrawCard();
			}
		}

		public static void DrawRoadCard(int value) {
			for (int i = 0; i < value; i++)
			{
				// Unity's integer Random.Range excludes its upper bound, so each card is created
				// from id 3001, 3002 or 3003.
				HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(UnityEngine.Random.Range(3001, 3004)));
			}
		}
		
		public static void AddElectricityOnNewTurnStarts(int value) {
			// Each call registers another listener that is not removed here, so calling it twice
			// adds 2 × value on every turn start. The value goes in the second CityResources
			// component.
			RunManager.OnTurnStartEvents.AddListener(() => ResourceManager.Instance.AddResource(new CityResources(0, value, 0, 0)));
		}
		
		public static void RemoveRandomCardFromDeck(int count) {
			for (int i = 0; i < count; i++)
			{
				DeckManager.Instance.RemoveRandomCardFromDeck();
			}
		}
		
		public static void GenerateCardToDeck(int id) {
			DeckManager.Instance.GenerateCardInDeck(id, 1);
		}

		public static void GenerateCardToHand(int id) {
			DeckManager.Instance.GenerateCardInHand(id, 1);
		}
		
		public static void GenerateRandomBuildingInHand() {
			// The candidates are building card infos from the run's active sets that are not
			// sticky.
			CardInfo cardInfo = DeckManager.Instance.AllCards
				.Where(c => c is BuildingCardInfo && RunManager.Instance.ActiveSets.Contains(c.cardSet) && !c.sticky)
				.ToList()
				.PickRandom();
			
			DeckManager.Instance.GenerateCardInHand(cardInfo.id, 1);
		}
		
		public static void DrawRandomCardsFromDiscardPile(int count) {
			for (int i = 0; i < count; i++)
			{
				DeckManager.Instance.DrawCardFromDiscardPile(true);
			}
		}
		
		public static void TransferCardsDiscardPileToDeck(int count) {
			for (int i = 0; i < count; i++)
			{
				DeckManager.Instance.TransferCardDiscardPileToDeck();
			}
		}
		
		public static void DrawRandomTourismCardAndDecreaseCostByOne() {
			var cards = DeckManager.Instance.FindCards(CardSet.T, false);
			if (cards.Count < 1)
				return;
			
			CardInfo cardInfo = cards[UnityEngine.Random.Range(0, cards.Count)];
			Card card = DeckManager.Instance.CreateCard(cardInfo.id);
			// The cost is lowered before the card enters the hand, so it arrives already reduced.
			card.ChangeCostBy(-1);
			
			HandManager.Instance.AddCard(card);
		}
		
		public static void DrawRandomTourismCard() {
			var cards = DeckManager.Instance.FindCards(CardSet.T, false);
			if (cards.Count < 1)
				return;
			
			CardInfo cardInfo = cards[UnityEngine.Random.Range(0, cards.Count)];
			Card card = DeckManager.Instance.CreateCard(cardInfo.id);
			
			HandManager.Instance.AddCard(card);
		}
		
		public static void DrawBuildingCardFromDiscardPile(int count) {
			for (int i = 0; i < count; i++) {
				DeckManager.Instance.DrawSpecifiedTypeCardFromDiscardPile(CardType.Building);
			}
		}
	}
}
