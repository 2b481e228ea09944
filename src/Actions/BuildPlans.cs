/*
 * City upgrade that counts every card played, across turns, and on each tenth play draws one extra
 * card and notifies listeners. The count is not reset at turn end. GetData saves it in the stack
 * field and Load restores it, so progress carries over.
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
    public class BuildPlans : CityUpgrade, ICardPlayEvent, IEventStringInfo
    {
        private int _counter;

        public BuildPlans(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            _counter++;
            // Plays 1 to 9 only increment the count. The tenth play resets it to 0, so the reward
            // repeats every ten plays.
            if (_counter < 10) return;
            _counter = 0;
            DeckManager.Instance.DrawCard(true, true);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            // The plays so far are kept in stack, matching GetData.
            _counter = data.stack;
            OnGainUpgrade();
        }

        public override EventData GetData()
        {
            return new EventData { id = Id, stack = _counter };
        }

        public string GetInfo()
        {
            return _counter.ToString();
        }
    }
}
