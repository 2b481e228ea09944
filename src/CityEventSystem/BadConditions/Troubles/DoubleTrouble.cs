/*
 * Picks one random active, solvable disaster and doubles its countdown; does nothing if there is
 * none.
 */
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;
using UnityEngine.Serialization;

namespace CityEventSystem.BadConditions.Troubles
{
	public class DoubleTrouble :Trouble
	{
		public DoubleTrouble(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			var disasters = CityEventsManager.Instance.ActiveEvents.FindAll(e =>
			{
				return e is Disaster d && d.Active && d.solvable;
			});
			if (disasters.Count < 1)
				return;

			Disaster disaster = (Disaster) disasters.PickRandom();
			
			// A countdown of 4 becomes 8; a countdown of 0 stays 0.
			disaster.Countdown *= 2;
		}
	}
}
