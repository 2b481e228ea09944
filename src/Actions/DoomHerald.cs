/*
 * Disaster whose chance of setting a random new disaster grows by one percentage point at every
 * turn end, starting at 1%. When the roll succeeds, a random disaster is set and listeners are
 * notified; the chance rises whether the roll succeeds or fails. The chance is saved in the stack
 * field and shown as a percent through GetInfo.
 */
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using ScriptableObjects;
using Classes;
using Interfaces;
using ScriptableObjects.CityEvents;
using SaveSystem.DataTypes;
using Random = UnityEngine.Random;

namespace Actions
{
    public class DoomHerald : Disaster, IEventStringInfo
    {
        private int _chance;

        public DoomHerald(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            _chance = 1;
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        public override void OnEnd()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.RemoveListener(Control);
        }

        private void Control()
        {
            // Random.Range(0,100) returns 0 to 99, so this passes with a probability of _chance
            // percent. For example, at 1 only a roll of 0 succeeds, and at 50 rolls 0 to 49
            // succeed.
            if (Random.Range(0, 100) < _chance)
            {
                CityEventsManager.Instance.SetRandomDisaster();
                Notify();
            }

            _chance++;
        }

        public override void Load(EventData data)
        {
            // Load restores the saved chance and hooks Control directly, because calling OnStart
            // would reset the chance to 1.
            _chance = data.stack;
            base.Load(data);
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        public override EventData GetData()
        {
            var data = base.GetData();
            data.stack = _chance;
            return data;
        }

        public string GetInfo() => StringMethods.HandlePercent(_chance);
    }
}
