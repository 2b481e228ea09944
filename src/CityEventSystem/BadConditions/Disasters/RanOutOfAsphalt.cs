/*
 * While active, acts as a play condition that blocks Road cards whose cost is zero. OnEnd
 * unregisters it, and Load re-registers it after restoring base state.
 */
using CardSystem;
using CardSystem.Cards;
using Enums;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class RanOutOfAsphalt : Disaster, ICardPlayCondition
    {
        public RanOutOfAsphalt(DisasterInfo disasterInfo) : base(disasterInfo) { }

        public override void OnStart()
        {
            HandManager.Instance.PlayState.AddCardPlayCondition(this);
        }

        public override void OnEnd()
        {
            HandManager.Instance.PlayState.RemoveCardPlayCondition(this);
        }

        public bool Playable(Card card, bool notifyEnable)
        {
            // A card that is not a Road is always playable. A Road costing 0 is refused, and the
            // player is notified only when notifyEnable is set.
            if (card.GetCardType() != CardType.Road) return true;
            
            var playable = card.GetCost() != 0; 
            if (!playable & notifyEnable) Notify();
            return playable;
        }
        
        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
