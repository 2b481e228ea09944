/*
 * City upgrade that reacts at most once per turn to the play of a card costing more than 5: it
 * lowers the cost of every card in hand by 1 until turn end. _turn stores the turn in which it
 * last fired.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using Interfaces;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class BigPlans : CityUpgrade, ICardPlayEvent
    {
        private int _turn;

        public BigPlans(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            var currentTurn = Managers.RunManager.Instance.ActiveTurn;
            // Example: a card costing 6 played on turn 3 triggers the effect and sets _turn to 3,
            // so a second expensive play in turn 3 returns here.
            if (card.GetCost() <= 5 || currentTurn == _turn) return;
            _turn = currentTurn;
            foreach (var handCard in HandManager.Instance.Hand)
            {
                handCard.ChangeCostBy(-1);
                // Each discount registers its own undo on the turn-end event, which adds the 1
                // back to that same card.
                Managers.RunManager.OnTurnEndEvents.AddListener(() => handCard.ChangeCostBy(1));
            }

            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
