/*
 * While active, raises the trouble meter through CityEventsManager at the start of every turn and
 * notifies each time, using the permanent turn-start event.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class TroubleMagnet : Disaster
    {
        public TroubleMagnet(DisasterInfo disasterInfo) : base(disasterInfo) { }

        public override void OnStart()
        {
            RunManager.OnTurnStartPermanentEvents.AddListener(RaiseTroubleMeter);
        }

        public override void OnEnd()
        { 
            // Removing the same method group detaches the handler added in OnStart; Load re-adds
            // it after restoring base state.
            RunManager.OnTurnStartPermanentEvents.RemoveListener(RaiseTroubleMeter);
        }

        private void RaiseTroubleMeter()
        {
            CityEventsManager.Instance.IncreaseTroubleMeter();
            Notify();
        }
        
        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
