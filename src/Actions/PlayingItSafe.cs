/*
 * Counts the cards played during a turn and lowers the trouble meter each time the count reaches
 * four, then starts over. The count resets at turn end. GetInfo shows the current count, and it is
 * saved in EventData's countdown field so a reload resumes mid-turn.
 */
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UI;
using UnityEngine.Events;

namespace Actions
{
    public class PlayingItSafe : CityUpgrade, ICardPlayEvent, IEventStringInfo
    {
        private int _count;

        public PlayingItSafe(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
            RunManager.OnTurnEndPermanentEvents.AddListener(delegate { _count = 0; });
        }

        public void OnCardPlay(Card card)
        {
            _count++;
            // Plays one to three return early. The fourth play resets the count to zero before
            // acting, so eight plays in one turn trigger the effect twice.
            if (_count < 4) return;
            _count = 0;
            CityEventsManager.Instance.DecreaseTroubleMeter();
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            _count = data.countdown;
            OnGainUpgrade();
        }

        public override EventData GetData()
        {
            return new EventData()
            {
                id = Id,
                countdown = _count
            };
        }

        public string GetInfo()
        {
            return _count.ToString();
        }
    }
}
