/*
 * On start, spends two Water.
 */
using Interfaces;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public class TodayWasVeryHot : Trouble
	{
		private readonly CityResources _resources;

		public TodayWasVeryHot(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}

		public override void OnStart()
		{
			ResourceManager.Instance.SpendResource(CityResources.Water * 2);
		}
	}
}
