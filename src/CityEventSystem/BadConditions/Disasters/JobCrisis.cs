/*
 * Draws one card fewer per turn while active. OnStart lowers the draw count by one and OnEnd
 * raises it by the same amount, so the two calls must stay paired.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class JobCrisis : Disaster
    {
        public JobCrisis(DisasterInfo titleAndText) : base(titleAndText) { }
        
        public override void OnStart()
        {
            RunManager.Instance.ChangeDrawCountBy(-1);
        }

        public override void OnEnd()
        {
            RunManager.Instance.ChangeDrawCountBy(1);
        }
    }
}
