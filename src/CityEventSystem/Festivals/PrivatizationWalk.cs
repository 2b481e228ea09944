/*
 * Converts all officers into resources on start. The count is read before spending, so with 3
 * officers all 3 are spent and CityResources.One * 3 is added.
 */
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class PrivatizationWalk : Festival
    {
        public PrivatizationWalk(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            int officer = ResourceManager.Instance.Officer;
            ResourceManager.Instance.SpendOfficer(officer);
            ResourceManager.Instance.AddResource(CityResources.One * officer);
        }
    }
}
