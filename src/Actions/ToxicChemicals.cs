/*
 * A disaster that, while active, costs one population for every played BuildingCard whose
 * environment resource is below zero. It starts listening to card plays in OnStart, which Load
 * calls again, and stops in OnEnd.
 */
using CardSystem;
using CardSystem.Cards;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace Actions
{
    public class ToxicChemicals : Disaster, ICardPlayEvent
    {
        public ToxicChemicals(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            // Other card types, and buildings with zero or positive environment, pass without
            // effect.
            if (card is BuildingCard buildingCard && buildingCard.GetResource().environment < 0)
            {
                ResourceManager.Instance.LosePopulation(1);
                Notify();
            }
        }

        public override void OnEnd()
        {
            HandManager.Instance.DeleteCardPlayListener(this);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
