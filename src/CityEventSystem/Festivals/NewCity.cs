/*
 * Adds one population on every turn it runs, and when it ends, starts a random festival in its
 * place.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class NewCity : Festival
    {
        public NewCity(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnEveryTurn()
        {
            ResourceManager.Instance.AddPopulation(1);
        }

        public override void OnEnd()
        {
            CityEventsManager.Instance.SetRandomFestival();
        }
    }
}
