/*
 * On start, raises the trouble meter by one step.
 */
using Interfaces;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public class LuckedOut : Trouble
	{
		public LuckedOut(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			CityEventsManager.Instance.IncreaseTroubleMeter();
		}
	}
}
