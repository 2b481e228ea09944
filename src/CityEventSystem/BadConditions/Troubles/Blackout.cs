/*
 * On start, spends one Electricity.
 */
using System;
using Interfaces;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace CityEventSystem.BadConditions.Troubles
{
	public class Blackout : Trouble
	{
		private readonly CityResources _resources;

		public Blackout(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			ResourceManager.Instance.SpendResource(CityResources.Electricity);
		}
	}
}
