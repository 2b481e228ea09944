/*
 * City upgrade that may grant one money when a card is drawn. Additional draws always pay, while
 * regular draws pay only on a 30% roll; each payment notifies listeners.
 */
using System;
using CardSystem;
using CardSystem.Cards;
using Interfaces;
using ScriptableObjects;
using SaveSystem.DataTypes;
using Random = UnityEngine.Random;

namespace Actions
{
    public class BuildingIncentive : CityUpgrade, IDrawCardEvent
    {
        public BuildingIncentive(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            DeckManager.Instance.AddDrawCardListener(this);
        }

        public void OnDrawCard(Card card, bool additional)
        {
            // Random.Range(0,10) returns 0 to 9. For a regular draw, values 3 to 9 return early,
            // so only 0, 1 or 2 pass, which is 3 in 10.
            if(!additional && Random.Range(0,10) > 2) return;
            Managers.ResourceManager.Instance.AddMoney(1);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
