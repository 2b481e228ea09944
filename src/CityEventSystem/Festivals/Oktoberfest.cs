/*
 * Resets the trouble meter once, when the festival starts. It has no ongoing or ending effect.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class Oktoberfest : Festival
    {
        public Oktoberfest(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            CityEventsManager.Instance.ResetTroubleMeter();
        }
    }
}
