/*
 * Once per turn, when the hand becomes empty, puts two generated cards into it. Hand-change
 * callbacks compare the run's active turn with the remembered one to reset the once-per-turn flag.
 * Both values are saved in EventData's stack and extra fields, so a reload keeps the same state.
 */
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;

namespace Actions
{
    public class LongWayToGo : CityUpgrade, IHandChangedEvent
    {
        private const int CardCount = 2;
        private int _activeTurn = 1;
        private bool _doneForThisTurn;

        public LongWayToGo(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddHandChangedListener(this);
        }

        public void OnHandChanged()
        {
            int activeTurn = RunManager.Instance.ActiveTurn;
            // The first hand change seen in a new turn only resets the flag and records the turn.
            // It never generates cards, even if the hand is already empty at that moment.
            if (_activeTurn != activeTurn)
            {
                _doneForThisTurn = false;
                _activeTurn = activeTurn;
            }
            else
            {
                if (HandManager.Instance.CardCount != 0 || _doneForThisTurn) return;
                for (int i = 0; i < CardCount; i++)
                {
                    // The integer overload of Random.Range excludes its upper bound, so each
                    // generated id is 3001 or 3002.
                    DeckManager.Instance.GenerateCardInHand(Random.Range(3001, 3003));
                }

                _doneForThisTurn = true;
                Notify();
            }
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            _activeTurn = data.stack;
            _doneForThisTurn = data.extra == 1;
            OnGainUpgrade();
        }

        public override EventData GetData()
        {
            return new EventData()
            {
                id = Id,
                stack = _activeTurn,
                extra = _doneForThisTurn ? 1 : 0
            };
        }
    }
}
