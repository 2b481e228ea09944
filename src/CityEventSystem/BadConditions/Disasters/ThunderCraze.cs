/*
 * While active, listens to card plays and spends one Electricity, with a notification, each time a
 * card costing 6 or more is played. OnEnd removes the listener, and Load adds it back after
 * restoring base state.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class ThunderCraze : Disaster, ICardPlayEvent
    {
        public ThunderCraze(DisasterInfo disasterInfo) : base(disasterInfo) { }

        public override void OnStart()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public override void OnEnd()
        { 
            HandManager.Instance.DeleteCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            // A card costing 5 is ignored; a cost of 6 or more triggers the charge.
            if (card.GetCost() < 6) return;
            
            ResourceManager.Instance.SpendResource(CityResources.Electricity);
            Notify();
        }
        
        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
