/*
 * Picks two cards from the hand at random and swaps their costs by shifting each by the cost
 * difference. It does nothing if the hand has fewer than two cards or both costs are equal.
 */
using System.Collections.Generic;
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Classes;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.BadConditions.Troubles
{
	public class JumbledPlans : Trouble
	{
		public JumbledPlans(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			// A copy of the hand, so removing the first pick does not change the real hand.
			List<Card> cards = new List<Card>(HandManager.Instance.Hand);

			if (cards.Count < 2)
				return;
			
			Card card1 = cards.PickRandom();
			// Removing the first pick keeps the second pick from being the same entry.
			cards.Remove(card1);
			Card card2 = cards.PickRandom();
			
			int difference = Mathf.Abs(card1.GetCost() - card2.GetCost());
			
			if (difference == 0)
				return;

			// Costs 5 and 2 give difference 3: card1 drops to 2 and card2 rises to 5, so the costs
			// are swapped.
			if (card1.GetCost() > card2.GetCost())
			{
				card1.ChangeCostBy(-difference, 0, UI.CardColor.Blue);
				card2.ChangeCostBy(difference, 0, UI.CardColor.Blue);
			}
			else
			{
				card1.ChangeCostBy(difference, 0, UI.CardColor.Blue);
				card2.ChangeCostBy(-difference, 0, UI.CardColor.Blue);
			}

			card1.UpdateCardUI();
			card2.UpdateCardUI();
		}
	}
}
