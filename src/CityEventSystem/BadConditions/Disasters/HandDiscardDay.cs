/*
 * While active, discards the whole hand at the end of every turn by subscribing to the permanent
 * turn-end event. OnEnd removes the same static handler.
 */
using CardSystem;
using Managers;
using ScriptableObjects.CityEvents;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CityEventSystem.BadConditions.Disasters
{
    public class HandDiscardDay : Disaster
    {
        public HandDiscardDay(DisasterInfo disasterInfo) : base(disasterInfo)
        { }

        public override void OnStart()
        {
            RunManager.OnTurnEndPermanentEvents.AddListener(DiscardHandAtTurnEnd);
        }

        public override void OnEnd()
        {
            RunManager.OnTurnEndPermanentEvents.RemoveListener(DiscardHandAtTurnEnd);
        }

        private static void DiscardHandAtTurnEnd()
        {
            HandManager.Instance.DiscardHand();
        }
        
        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            // Loading resubscribes through OnStart so that a restored disaster keeps discarding.
            OnStart();
        }
    }
}
