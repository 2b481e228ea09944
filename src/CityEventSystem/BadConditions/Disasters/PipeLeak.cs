/*
 * Spends one Water at every turn and notifies the player each time.
 */
using Classes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class PipeLeak : Disaster
    {
        public PipeLeak(DisasterInfo disasterInfo) : base(disasterInfo) { }

        public override void OnEveryTurn()
        {
            Managers.ResourceManager.Instance.SpendResource(CityResources.Water);
            
            Notify();
        }
    }
}
