/*
 * Spends one randomly chosen city resource at every turn while this disaster is active.
 */
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class ResourceLeak : Disaster
    {
        public ResourceLeak(DisasterInfo disasterInfo) : base(disasterInfo) { }

        public override void OnEveryTurn()
        {
            ResourceManager.Instance.SpendResource(CityResources.RandomOne());
        }
    }
}
