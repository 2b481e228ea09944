/*
 * City upgrade that raises the maximum money by 2 but limits how many cards can be played each
 * turn. It registers both as a play listener, which counts plays, and as a play condition, which
 * refuses plays once the count passes 2. The count resets at turn start, is saved in countdown,
 * and every change refreshes the hand UI.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class GoingSlow : CityUpgrade, ICardPlayCondition, ICardPlayEvent, IEventStringInfo
    {
        private int _count;

        public GoingSlow(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
            HandManager.Instance.PlayState.AddCardPlayCondition(this);
            RunManager.OnTurnStartPermanentEvents.AddListener(ResetCounter);
            ResourceManager.Instance.ChangeMaxMoneyBy(2);
        }

        public bool Playable(Card card, bool notifyEnable)
        {
            // _count is the number of cards played this turn. With 0, 1 or 2 played a card is
            // allowed, so at most three plays fit in a turn. notifyEnable decides whether a
            // refusal notifies listeners.
            var canPlay = _count <= 2;
            if (!canPlay && notifyEnable) Notify();
            return canPlay;
        }

        public void OnCardPlay(Card card)
        {
            _count++;
            // Refreshing the hand UI lets the condition's new answer show on the cards.
            HandManager.Instance.UpdateHandUI();
        }

        private void ResetCounter()
        {
            _count = 0;
            HandManager.Instance.UpdateHandUI();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            // Load repeats the registrations made by OnGainUpgrade but not the change to the money
            // cap.
            _count = data.countdown;
            HandManager.Instance.AddCardPlayListener(this);
            HandManager.Instance.PlayState.AddCardPlayCondition(this);
            RunManager.OnTurnStartPermanentEvents.AddListener(ResetCounter);
        }

        public override EventData GetData()
        {
            return new EventData { id = Id, countdown = _count };
        }

        public string GetInfo()
        {
            return _count.ToString();
        }
    }
}
