/*
 * While active, acts as a play condition that forbids playing whichever card HandManager reports
 * as the most expensive. OnEnd unregisters it, and Load re-registers it after restoring base
 * state.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class LuxuryEmbargo : Disaster, ICardPlayCondition
    {
        public LuxuryEmbargo(DisasterInfo titleAndText) : base(titleAndText) { }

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
            // Compares by reference, so only that exact card is blocked; the player is notified
            // only when the caller asks for it.
            var playable = HandManager.Instance.FindMostExpensiveCard(true) != card;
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
