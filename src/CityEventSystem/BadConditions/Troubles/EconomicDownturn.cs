/*
 * On start, spends two resources, each picked at random on its own, so both may be the same one.
 */
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public class EconomicDownturn : Trouble
	{
		public EconomicDownturn(TroubleInfo troubleInfo) : base(troubleInfo)
		{
		}
		
		public override void OnStart()
		{
			ResourceManager.Instance.SpendResource(CityResources.RandomOne());
			ResourceManager.Instance.SpendResource(CityResources.RandomOne());
		}
	}
}
