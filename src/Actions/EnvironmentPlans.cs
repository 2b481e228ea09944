/*
 * City upgrade that counts the cards played within a turn and, on every fourth play, adds one
 * environment resource and notifies listeners. The counter resets after each trigger and at every
 * turn end, and GetInfo shows it.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using Interfaces;
using ScriptableObjects;
using SaveSystem.DataTypes;
using UnityEngine.Events;

namespace Actions
{
    public class EnvironmentPlans : CityUpgrade, ICardPlayEvent, IEventStringInfo
    {
        private int _counter;

        public EnvironmentPlans(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(ResetCounter);
        }

        private void ResetCounter() => _counter = 0;

        public void OnCardPlay(Card card)
        {
            _counter++;
            // Example: plays 1 to 3 return here, and the fourth resets the counter to 0 and pays,
            // so eight plays in one turn pay twice.
            if (_counter < 4) return;
            ResetCounter();
            Managers.ResourceManager.Instance.AddResource(CityResources.Environment);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }

        public string GetInfo()
        {
            return _counter.ToString();
        }
    }
}
