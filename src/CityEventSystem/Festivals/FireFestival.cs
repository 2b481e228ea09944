/*
 * While running, destroys one random zero-cost, non-sticky card from the hand at each turn end.
 */
using System.Linq;
using UnityEngine;
using CardSystem.Cards;
using Classes;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class FireFestival : Festival
    {
        public FireFestival(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            RunManager.OnTurnEndPermanentEvents.AddListener(Destroy0CostCards);
        }

        public override void OnEnd()
        {
            RunManager.OnTurnEndPermanentEvents.RemoveListener(Destroy0CostCards);
        }

        /// <summary>
        /// Being static, the same handler is passed to AddListener and RemoveListener. An empty
        /// selection returns before PickRandom is reached.
        /// </summary>
        private static void Destroy0CostCards()
        {
            var zeroCostCards = CardSystem.HandManager.Instance.Hand.Where(c => !c.Sticky && c.GetCost() == 0).ToList();
            if (zeroCostCards.Count < 1) return;
            CardSystem.HandManager.Instance.DestroyCard(zeroCostCards.PickRandom());
        }
        
        /// <summary>
        /// Adds the turn-end listener again after loading, since it is not saved.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
