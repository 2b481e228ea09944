/*
 * On start, raises the trouble meter by one step.
 */
using Interfaces;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public class BoilingUp :Trouble
	{
		public BoilingUp(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			CityEventsManager.Instance.IncreaseTroubleMeter();
		}
	}
}
