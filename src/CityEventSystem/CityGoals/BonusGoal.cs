/*
 * Counts building-card plays whose latest build gave enough tile bonuses of type T, and reports
 * the goal as met once that count reaches a target. It listens for card plays through HandManager
 * between Activate and Disable. After each qualifying play it asks GoalManager to re-check goals.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Classes;
using GridSystem;
using GridSystem.TileBonuses;
using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.CityGoals
{
    public abstract class BonusGoal<T> : CityGoal, ICardPlayEvent
    {
        private readonly int _bonusCount;
        private readonly int _goal;

        /// <summary>
        /// value1 is the minimum number of matching bonuses per build, and value2 is how many such
        /// builds are needed. For example, with 2 and 3, three builds that each yield at least two
        /// T bonuses complete the goal.
        /// </summary>
        protected BonusGoal(GoalInfo goalInfo) : base(goalInfo)
        {
            _goal = goalInfo.value2;
            _bonusCount = goalInfo.value1;
        }

        public override string GetProgress()
        {
            return Counter + "/" + _goal;
        }

        public override bool Control()
        {
            return Counter >= _goal;
        }

        public void OnCardPlay(Card card)
        {
            Debug.Log(MapManager.Instance.BuildState.LastBuildBonuses.Count);
            if (card is BuildingCard)
            {
                var matchingBonuses = MapManager.Instance.BuildState.LastBuildBonuses.Where(b => b is T).ToList();
                if (matchingBonuses.Count >= _bonusCount)
                {
                    Counter++;
                    GoalManager.Instance.Control();
                }
            }
        }

        public override void Activate()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public override void Disable()
        {
            HandManager.Instance.DeleteCardPlayListener(this);
        }
    }
}
