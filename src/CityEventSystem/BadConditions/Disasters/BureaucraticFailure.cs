/*
 * While active, each press of the mayor button spends one randomly chosen city resource. It
 * registers as a mayor button listener on start and unregisters on end.
 */
using Interfaces;
using Classes;
using Managers;
using PerkSystem;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
	public class BureaucraticFailure : Disaster, IMayorButtonEvent
	{
		public BureaucraticFailure(DisasterInfo disasterInfo) : base(disasterInfo)
		{
		}

		public override void OnStart()
		{
			MayorPerkManager.Instance.AddMayorButtonEvent(this);
		}

		public override void OnEnd()
		{
			MayorPerkManager.Instance.RemoveMayorButtonEvent(this);
		}

		public void OnMayorButton()
		{
			ResourceManager.Instance.SpendResource(CityResources.RandomOne());
		}

		/// <summary>
		/// Disaster.Load marks the event active without calling OnStart, so OnStart runs here to
		/// register the button listener again after a reload.
		/// </summary>
		public override void Load(EventData data)
		{
			base.Load(data);
			OnStart();
		}
	}
}
