/*
 * On start, draws one card and then raises the trouble meter twice.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using DG.Tweening;
using Managers;
using PerkSystem;
using ScriptableObjects.CityEvents;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CityEventSystem.BadConditions.Troubles
{
	public class CrisisOpportunity :Trouble
	{
		public CrisisOpportunity(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}
		
		public override void OnStart()
		{
			DeckManager.Instance.DrawCard(true, true);
			
			// Two separate IncreaseTroubleMeter calls, so the meter rises by two steps.
			for (int i = 0; i < 2; i++)
			{
				CityEventsManager.Instance.IncreaseTroubleMeter();
			}
		}
	}
}
