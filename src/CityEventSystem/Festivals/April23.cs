/*
 * Grants resources once when the festival starts. Safety appears in both calls, so it is added
 * twice while Environment is added once.
 */
using Classes;
using Managers;

namespace CityEventSystem.Festivals
{
    public class April23 : Festival
    {
        public April23(ScriptableObjects.CityEvents.FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            ResourceManager.Instance.AddResource(CityResources.Environment + CityResources.Safety);
            ResourceManager.Instance.AddResource(CityResources.Safety);
        }
    }
}
