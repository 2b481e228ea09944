/*
 * On each card play, may add a newly created card (id 2043 from the deck manager) to the hand when
 * the played card is a BuildingCard whose environment resource is negative.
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
    public class SpoilTheRichSoil : CityUpgrade, ICardPlayEvent
    {
        public SpoilTheRichSoil(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            // Random.Range(0, 4) on ints returns 0 to 3, so this passes a quarter of the time. The
            // roll happens before the card type is checked.
            if (Random.Range(0, 4) == 0)
            {
                if (card is BuildingCard c && c.GetResource().environment < 0)
                {
                    HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2043));
                }
            }
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
