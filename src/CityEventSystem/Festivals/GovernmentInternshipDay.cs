/*
 * Grants two officers once, when the festival starts. Nothing is taken back at the end.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class GovernmentInternshipDay : Festival
    {
        public GovernmentInternshipDay(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            ResourceManager.Instance.AddOfficer(2);
        }
    }
}
