/*
 * Has no start effect; on each turn whose number is a multiple of 7 (turns 7, 14, …) it asks the
 * event manager for a random disaster.
 */
using ScriptableObjects.CityEvents;
using Managers;

namespace CityEventSystem.BadConditions.Disasters
{
	public class DisasterWeek : Disaster
	{
		public DisasterWeek(DisasterInfo disasterInfo) : base(disasterInfo)
		{ }

		public override void OnStart()
		{
		}

		public override void OnEveryTurn()
		{
			if (RunManager.Instance.ActiveTurn % 7 == 0)
				CityEventsManager.Instance.SetRandomDisaster();
		}
	}
}
