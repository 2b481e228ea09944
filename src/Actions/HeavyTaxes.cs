/*
 * Disaster that may charge one money whenever an additional card is drawn; regular draws are never
 * taxed. It subscribes to draw events in OnStart and Load and unsubscribes in OnEnd.
 */
using CardSystem;
using CardSystem.Cards;
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;
using SaveSystem.DataTypes;
using Random = UnityEngine.Random;

namespace Actions
{
    public class HeavyTaxes : Disaster, IDrawCardEvent
    {
        public HeavyTaxes(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            DeckManager.Instance.AddDrawCardListener(this);
        }

        public override void OnEnd()
        {
            DeckManager.Instance.RemoveDrawCardListener(this);
        }

        public void OnDrawCard(Card card, bool additional)
        {
            // The roll returns 0 to 9, and only 0 to 3 pass, so each additional draw has a 40%
            // chance to cost money.
            if(!additional || Random.Range(0,10) >= 4) return;
            ResourceManager.Instance.SpendMoney(1);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
