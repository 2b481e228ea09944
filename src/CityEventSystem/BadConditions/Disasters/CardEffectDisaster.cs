/*
 * Base for disasters that change cards in hand while active. OnStart applies the subclass's
 * UpdateCard to every card in the current hand and listens for cards gained later. It records each
 * card that UpdateCard reports as changed. OnEnd stops listening and hands each recorded card to
 * RestoreCard, which undoes the change.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Classes;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.BadConditions.Disasters
{
	public abstract class CardEffectDisaster :Disaster, IGainCardEvent
	{
		protected CardEffectDisaster(DisasterInfo disasterInfo) : base(disasterInfo)
		{ }

		/// <summary>
		/// Cards that UpdateCard actually changed; only these are restored, and a card listed here
		/// is never changed a second time.
		/// </summary>
		readonly List<Card> _changedCards = new List<Card>();

		public override void OnStart()
		{
			_changedCards.Clear();
			HandManager.Instance.AddCardGainListener(this);
			
			// UpdateCard is the Where predicate, so it runs once for each hand card during this
			// loop, and the change happens then.
			foreach (Card card in HandManager.Instance.Hand.Where(UpdateCard))
			{
				_changedCards.Add(card);
			}
		}

		public override void OnEnd()
		{
			HandManager.Instance.DeleteCardGainListener(this);
			
			// Null entries are skipped, so a destroyed or missing card is never passed to
			// RestoreCard.
			foreach (Card card in _changedCards.Where(c => c != null))
			{
				RestoreCard(card);
			}
			
			_changedCards.Clear();
		}

		protected abstract bool UpdateCard(Card card);

		public void OnGainCard(Card card)
		{
			// A card already changed is skipped, so the change is never applied twice, for example
			// if the same card is gained again.
			if (_changedCards.Contains(card))
				return;
			
			if (UpdateCard(card))
				_changedCards.Add(card);
		}

		public override void Load(EventData data)
		{
			base.Load(data);
			// Disaster.Load does not call OnStart, so it runs here to listen for gained cards
			// again and reapply the change to the current hand.
			OnStart();
		}
		
		protected abstract void RestoreCard(Card card);
	}
}
