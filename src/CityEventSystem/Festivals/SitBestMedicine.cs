/*
 * Removes one random negative condition through CustomEvents when the festival starts.
 */
using static Events.CustomEvents;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class SitBestMedicine : Festival
    {
        public SitBestMedicine(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            RemoveRandomNegativeCondition();
        }
    }
}
