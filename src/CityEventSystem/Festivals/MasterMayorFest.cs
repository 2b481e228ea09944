/*
 * Grants one bundle of resources on start, built from the four values 2, 2, 1, 1. Nothing is
 * reversed later.
 */
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class MasterMayorFest : Festival
    {
        public MasterMayorFest(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }
        
        public override void OnStart()
        {
            ResourceManager.Instance.AddResource(new CityResources(2, 2, 1, 1));
        }
    }
}
