/*
 * On start, spends one Environment.
 */
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public class YetAnotherOilLeak : Trouble
	{
		public YetAnotherOilLeak(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			ResourceManager.Instance.SpendResource(CityResources.Environment * 1);
		}
	}
}
