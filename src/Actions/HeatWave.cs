/*
 * Disaster that, at each turn end with negative water, strikes on a 50% roll and then spends
 * either one water or one environment with equal odds, notifying listeners. OnStart attaches its
 * check, OnEnd detaches it, and Load re-attaches it.
 */
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using ScriptableObjects.CityEvents;
using SaveSystem.DataTypes;
using Random = UnityEngine.Random;

namespace Actions
{
    public class HeatWave : Disaster
    {
        public HeatWave(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        public override void OnEnd()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.RemoveListener(Control);
        }

        public override void Load(EventData data)
        {
            OnStart();
            base.Load(data);
        }

        private void Control()
        {
            var resourceManager = Managers.ResourceManager.Instance;
            // Each outcome therefore has a 25% chance per turn while water is below zero: one half
            // to strike times one half for the choice.
            if (resourceManager.Resources.water < 0 && Random.Range(0, 2) == 0)
            {
                if (Random.Range(0, 2) == 0)
                {
                    resourceManager.SpendResource(Classes.CityResources.Water);
                }
                else
                {
                    resourceManager.SpendResource(Classes.CityResources.Environment);
                }
                Notify();
            }
        }
    }
}
