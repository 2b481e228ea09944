/*
 * City upgrade that counts the cards played within a turn and, on every third play, draws one
 * extra card and notifies listeners. The counter is reset after each trigger and at every turn
 * end, and GetInfo exposes the current count for display.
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
    public class BuildFrenzy : CityUpgrade, ICardPlayEvent, IEventStringInfo
    {
        private int _counter;

        public BuildFrenzy(UpgradeInfo upgradeInfo) : base(upgradeInfo)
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
            // Example: the first and second plays return here, and the third resets the count to 0
            // and draws.
            if (_counter < 3) return;
            ResetCounter();
            DeckManager.Instance.DrawCard(true, true);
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
