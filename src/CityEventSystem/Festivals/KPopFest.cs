/*
 * On start, adds nine population and lowers the trouble meter three times, one
 * DecreaseTroubleMeter call per step.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class KPopFest : Festival
    {
        public KPopFest(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }
        
        public override void OnStart()
        {
            ResourceManager.Instance.AddPopulation(9);
            for (int i = 0; i < 3; i++)
            {
                CityEventsManager.Instance.DecreaseTroubleMeter();
            }
        }
    }
}
