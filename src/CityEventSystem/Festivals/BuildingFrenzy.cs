/*
 * Raises the draw count by one while the festival runs. OnEnd undoes exactly that change, so the
 * two calls must stay paired.
 */
using Managers;

namespace CityEventSystem.Festivals
{
    public class BuildingFrenzy : Festival
    {
        public BuildingFrenzy(ScriptableObjects.CityEvents.FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            RunManager.Instance.ChangeDrawCountBy(1);
        }

        public override void OnEnd()
        {
            RunManager.Instance.ChangeDrawCountBy(-1);
        }
    }
}
