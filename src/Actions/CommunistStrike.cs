/*
 * Disaster that, at the start of each turn, discards the most expensive card in hand if there is
 * one, draws one extra card and spends one money. OnStart and Load hook the handler on the
 * permanent turn-start event, and OnEnd removes it.
 */
using CardSystem;
using CardSystem.Cards;
using ScriptableObjects.CityEvents;
using SaveSystem.DataTypes;
using UnityEngine.Events;

namespace Actions
{
    public class CommunistStrike : CityEventSystem.BadConditions.Disasters.Disaster
    {
        public CommunistStrike(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            Managers.RunManager.OnTurnStartPermanentEvents.AddListener(OnDayStart);
        }

        public override void OnEnd()
        {
            Managers.RunManager.OnTurnStartPermanentEvents.RemoveListener(OnDayStart);
        }

        private void OnDayStart()
        {
            var handManager = HandManager.Instance;
            var card = handManager.FindMostExpensiveCard(false);
            // The null check covers an empty hand; the draw and the money cost still happen then.
            if (card != null) handManager.DiscardCard(card, false);
            DeckManager.Instance.DrawCard(true, true);
            Managers.ResourceManager.Instance.SpendMoney(1);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
