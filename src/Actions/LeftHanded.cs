/*
 * Each mayor button press lowers the cost of one randomly chosen hand card by one. The listener is
 * added on gain and again on load.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.Festivals;
using Classes;
using Interfaces;
using Managers;
using PerkSystem;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;

namespace Actions
{
    public class LeftHanded : CityUpgrade, IMayorButtonEvent
    {
        public LeftHanded(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            MayorPerkManager.Instance.AddMayorButtonEvent(this);
        }

        public void OnMayorButton()
        {
            // Only cards whose current cost is above zero are candidates, so a card is never
            // pushed below zero by this step.
            var possibilities = HandManager.Instance.Hand.Where(c => c.GetCost() > 0).ToList();
            // An empty hand, or a hand where every card is free, does nothing, so PickRandom is
            // never called on an empty list.
            if (possibilities.Count < 1) return;
            possibilities.PickRandom().ChangeCostBy(-1);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
