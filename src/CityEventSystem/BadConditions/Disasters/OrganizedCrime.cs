/*
 * Charges one Safety for every fifth card played while active and pays Safety back when it ends.
 * _counter tracks plays since the last charge and _stack counts all plays. Both are saved by
 * GetData and restored by Load, and GetInfo shows _stack.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.BadConditions.Disasters
{
    public class OrganizedCrime : Disaster, ICardPlayEvent, Interfaces.IEventStringInfo
    {
        private int _stack;
        private int _counter;
        public OrganizedCrime(DisasterInfo titleAndText) : base(titleAndText) { }

        public override void OnStart()
        {
            _stack = 0;
            _counter = 0;
            HandManager.Instance.AddCardPlayListener(this);
        }

        public override void OnEnd()
        {
            // Pays back one Safety per five plays in total, rounded down; 12 plays return 2.
            ResourceManager.Instance.AddResource(CityResources.Safety * (int)Mathf.Floor(_stack / 5f));
            HandManager.Instance.DeleteCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            _counter++; _stack++;
            // Plays 1 to 4 only count. The 5th play makes _counter 5, which resets it and charges.
            if (_counter <= 4) return;
            _counter = 0;
            
            Notify();
            ResourceManager.Instance.SpendResource(CityResources.Safety);
        }

        public override void Load(EventData data)
        {
            // The counters come straight from the save, and the listener is re-added here without
            // OnStart, so the counters are not zeroed.
            _stack = data.stack;
            _counter = data.extra;
            
            base.Load(data);
            HandManager.Instance.AddCardPlayListener(this);
        }

        public override EventData GetData()
        {
            return new EventData
            {
                id = Id,
                countdown = Countdown,
                stack = _stack,
                extra = _counter
            };
        }

        public string GetInfo()
        {
            return _stack.ToString();
        }
    }
}
