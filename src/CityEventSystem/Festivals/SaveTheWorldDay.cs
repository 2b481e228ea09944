/*
 * While running, each played building card with negative water grants one Water and calls Notify,
 * however negative the water value is.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class SaveTheWorldDay : Festival, ICardPlayEvent
    {
        public SaveTheWorldDay(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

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
            if (card is not BuildingCard buildingCard) return;
            // For example, water -3 still yields a single CityResources.Water. Zero or positive
            // water yields nothing.
            if (buildingCard.GetResource().water < 0)
            {
                ResourceManager.Instance.AddResource(CityResources.Water);
                Notify();
            }
        }
        
        /// <summary>
        /// Restores the countdown, then adds the card-play listener again.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
