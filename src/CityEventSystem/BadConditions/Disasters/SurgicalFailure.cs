/*
 * While active, acts as a play condition that blocks building cards needing electricity. OnEnd
 * unregisters it, and Load re-registers it after restoring base state.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class SurgicalFailure : Disaster, ICardPlayCondition
    {
        public SurgicalFailure(DisasterInfo disasterInfo) : base(disasterInfo) { }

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
            var buildingCard = card as BuildingCard;
            // Cards that are not buildings pass. A building passes only when its electricity value
            // is zero or less, so a value of 1 blocks it.
            var playable = buildingCard == null || buildingCard.GetResource().electricity <= 0;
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
