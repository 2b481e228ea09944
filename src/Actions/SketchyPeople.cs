using CardSystem;
using CardSystem.Cards;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using Enums;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;
using UI;
using UnityEngine;
using UnityEngine.Events;

namespace Actions
{
    /// <summary>
    /// While this disaster is active, each played BuildingCard with population above zero triggers
    /// a coin flip that can cost one Safety.
    /// </summary>
    public class SketchyPeople : Disaster, ICardPlayEvent
    {
        public SketchyPeople(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            if (card is BuildingCard buildingCard && buildingCard.GetPopulation() > 0)
            {
                UnityEvent onTail = new UnityEvent();
                UnityEvent onHeads = new UnityEvent();
                onHeads.AddListener(delegate { ResourceManager.Instance.SpendResource(CityResources.Safety); });

                // onTail is passed first and onHeads second; only onHeads spends Safety, so which
                // face costs Safety follows SpinCoin's parameter order.
                CoinFlipPanel.Instance.SpinCoin(onTail, onHeads);
                Notify();
            }
        }

        public override void OnEnd()
        {
            // Ending the disaster stops the card-play effect.
            HandManager.Instance.DeleteCardPlayListener(this);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
