/*
 * Crisis card effects that act on the hand, on resources, and on the CityEventsManager trouble
 * meter and its active disasters. Every effect is static and works through singletons.
 */
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Managers;
using System.Linq;
using Classes;
using UnityEngine;

namespace Events
{
	public class CrisisActions : MonoBehaviour
	{
		public static void Switcheroo() {
			var hand = HandManager.Instance.Hand.Where(c => !(c is CrisisCard)).ToList();
			if (hand.Count < 2) return;

			Card card1 = hand.PickRandom();
			hand.Remove(card1);
			Card card2 = hand.PickRandom();
			card1.ChangeCostBy(1);
			// card1 is raised by one before the swap, so it pays for the exchange. For example,
			// card1 at 3 becomes 4 and card2 is 2, so dif is 2; card1 ends at 2 and card2 at 4.
			int dif = Mathf.Abs(card1.GetCost() - card2.GetCost());
			if (dif == 0) return;

			if (card1.GetCost() > card2.GetCost()) {
				card1.ChangeCostBy(-dif);
				card2.ChangeCostBy(dif);
			} else {
				card1.ChangeCostBy(dif);
				card2.ChangeCostBy(-dif);
			}
				
			card1.UpdateCardUI();
			card2.UpdateCardUI();
		}
		
		
		public static void MarkedUp() {
			// Each pass filters the hand again and picks on its own, so the same card can gain
			// both points.
			for (int i = 0; i < 2; i++)
			{
				var cards = HandManager.Instance.Hand.Where(c => !(c is CrisisCard)).ToList();
				if (cards.Count < 1) break;

				cards.PickRandom().ChangeCostBy(1);
			}
			CityEventsManager.Instance.DecreaseTroubleMeter();
		}
		
		public static void CrisisOpportunity() {
			DeckManager.Instance.DrawCard();
			for (int i = 0; i < 2; i++) { CityEventsManager.Instance.IncreaseTroubleMeter(); }
		}

		public static void Blackout() {
			ResourceManager.Instance.SpendResource(CityResources.Electricity*2);
			CityEventsManager.Instance.DecreaseTroubleMeter();
		}

		public static void Thrift() {
			Card card = HandManager.Instance.FindMostExpensiveCard();
			HandManager.Instance.DiscardCard(card);
			CityEventsManager.Instance.DecreaseTroubleMeter();
		}
		
		public static void DoubleTrouble() {
			CityEventsManager eventsManager = CityEventsManager.Instance;

			// With no active disaster, a new random one is started instead; otherwise one random
			// active disaster has its countdown doubled.
			if (eventsManager.ActiveEvents.Count(e => e is Disaster) < 1) {
				eventsManager.SetRandomDisaster(); return;
			}
			
			var disaster = eventsManager.ActiveEvents.Where(e => e is Disaster).ToList().PickRandom() as Disaster;
			disaster!.Countdown *= 2;
		}
	}
}
