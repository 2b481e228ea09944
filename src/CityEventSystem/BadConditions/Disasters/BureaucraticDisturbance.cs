/*
 * While active, raises the mayor perk cost by one, and takes that one back when the event ends.
 */
using Interfaces;
using PerkSystem;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
	public class BureaucraticDisturbance : Disaster
	{
		public BureaucraticDisturbance(DisasterInfo disasterInfo) : base(disasterInfo)
		{
		}

		public override void OnStart()
		{
			MayorPerkManager.Instance.ChangeCostBy(1);
		}

		public override void OnEnd()
		{
			MayorPerkManager.Instance.ChangeCostBy(-1);
		}
	}
}
