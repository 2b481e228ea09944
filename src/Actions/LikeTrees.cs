/*
 * Rewards playing quest cards. Every card play reported by the hand manager is checked, and only a
 * QuestCard adds one Environment and notifies.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;

namespace Actions
{
    public class LikeTrees : CityUpgrade, ICardPlayEvent
    {
        public LikeTrees(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public void OnCardPlay(Card card)
        {
            if (!(card is QuestCard)) return;
            ResourceManager.Instance.AddResource(CityResources.Environment);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            // Adding the play listener again after Load keeps the effect working in a restored
            // run.
            OnGainUpgrade();
        }
    }
}
