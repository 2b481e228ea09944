/*
 * While running, each played building card whose resources have positive environment grants that
 * same amount of Environment again. Buildings with zero or negative environment give nothing.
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
    public class FeebleAwareness : Festival, ICardPlayEvent
    {
        public FeebleAwareness(FestivalInfo titleAndText) : base(titleAndText)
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
            // For example, a building with environment 3 adds CityResources.Environment * 3.
            if (buildingCard.GetResource().environment > 0)
                ResourceManager.Instance.AddResource(CityResources.Environment
                                                     * buildingCard.GetResource().environment);
        }
        
        /// <summary>
        /// Re-registers the card-play listener after the countdown is restored.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
