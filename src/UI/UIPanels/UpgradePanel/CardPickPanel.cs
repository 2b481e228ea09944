using System.Collections.Generic;
using Actions;
using CityEventSystem.Festivals;
using Interfaces;
using ScriptableObjects.CardInfos;

namespace UI.UIPanels.UpgradePanel
{
    /// <summary>
    /// Offers "pick one of these" rewards: cards, festivals or upgrades. Declared with the members
    /// its users call; the picking itself is not written yet.
    /// </summary>
    public class CardPickPanel : UIPanel, IActionDisabler
    {
        public static CardPickPanel Instance { get; private set; }

        public bool ActionEnabled { get; private set; } = true;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void GetPick(List<CardInfo> cards, bool questReward = false)
        {
        }

        public void GetPick(ref List<Festival> festivals, bool questReward)
        {
        }

        public void GetPick(ref List<CityUpgrade> upgrades, bool questReward)
        {
        }

        public void GetQuestPick(List<CardInfo> cards)
        {
        }

        public void ClearQueue()
        {
        }

        public override void OnOpen()
        {
        }

        public override void OnClose()
        {
        }
    }
}
