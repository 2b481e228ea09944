using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using Enums;
using Interfaces;
using UnityEngine;

namespace Managers
{
    public class QuestManager : MonoBehaviour, IPopulationChangedEvent, ISetUnlockEvent, ICityEventHandler
    {
        private int _poolPop;
        public static QuestManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        private void Start()
        {
            RunManager.Instance.AddSetUnlockListener(this);
        }

        /// <summary>
        /// Only population gains count, and they are pooled in tens with the remainder carried
        /// over. Starting from an empty pool, a gain of 7 spends nothing and leaves 7; a following
        /// gain of 5 makes 12, spends Education once and keeps 2.
        /// </summary>
        public void OnPopulationChanged(int pop)
        {
            if (pop < 1) return;
            var amount = Mathf.FloorToInt((pop + _poolPop) / 10f);
            _poolPop = (pop + _poolPop) % 10;
            if (amount < 1) return;
            ResourceManager.Instance.SpendScore(QuestScores.Education * amount);
        }

        public void OnSetUnlocked(CardSet set)
        {
            switch (set)
            {
                case CardSet.E:
                    ResourceManager.Instance.AddPopulationChangedListener(this);
                    break;
                case CardSet.I:
                    RunManager.OnTurnStartPermanentEvents.AddListener(SpendIndustry);
                    break;
                case CardSet.T:
                    CityEventsManager.Instance.AddCityEventListener(this);
                    break;
            }
        }

        private static void SpendIndustry()
        {
            ResourceManager.Instance.SpendScore(QuestScores.Industry);
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            if (cityEvent is not Disaster) return;
            if (!CityEventsManager.Instance.ActiveEvents.Contains(cityEvent)) return;
            ResourceManager.Instance.SpendScore(QuestScores.Tourism * 6);
        }
    }
}
