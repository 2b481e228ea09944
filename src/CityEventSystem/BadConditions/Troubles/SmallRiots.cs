/*
 * On start, spends one Safety and spins the coin. Tails spends one more Safety; heads has an empty
 * event and does nothing more.
 */
using System;
using Interfaces;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;
using UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace CityEventSystem.BadConditions.Troubles
{
	public class SmallRiots : Trouble
	{
		public SmallRiots(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			ResourceManager.Instance.SpendResource(CityResources.Safety);
			
			UnityEvent onTails = new UnityEvent();
			onTails.AddListener(LoseSafe);
			
			CoinFlipPanel.Instance.SpinCoin(new UnityEvent(), onTails);
		}

		static void LoseSafe()
		{
			ResourceManager.Instance.SpendResource(CityResources.Safety);
		}
	}
}
