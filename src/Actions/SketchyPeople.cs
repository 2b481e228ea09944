/*
 * A disaster that, while running, flips a coin whenever a BuildingCard with positive population is
 * played; tails spends one Safety. It subscribes to card plays in OnStart, which Load also calls,
 * and unsubscribes in OnEnd.
 */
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
            // Buildings with zero or negative population, and all other card kinds, skip the flip
            // entirely.
            if (card is BuildingCard buildingCard && buildingCard.GetPopulation() > 0)
            {
                UnityEvent onHeads = new UnityEvent();
                // The heads event is left empty, so nothing happens on heads.
                UnityEvent onTails = new UnityEvent();
                onTails.AddListener(delegate { ResourceManager.Instance.SpendResource(CityResources.Safety); });

                // Only tails spends Safety.
                CoinFlipPanel.Instance.SpinCoin(onHeads, onTails);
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
