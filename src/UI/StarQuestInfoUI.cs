/*
 * Selectable UI element that supplies tooltip text for the active city goal.
 */
using CityEventSystem;
using CityEventSystem.CityGoals;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StarQuestInfoUI : Selectable, Interfaces.IPointerStringInfo
    {
        /// <summary>
        /// Always displayable, so the controller shows this tooltip whenever the element is under
        /// the pointer.
        /// </summary>
        public bool StringInfoDisplayable() { return true; }

        /// <summary>
        /// Builds one context/header pair from the goal description, progress and reward. The
        /// #-prefixed tokens pass through unchanged to the tooltip's HandleIcons step.
        /// </summary>
        public (string, string)[] PointerInfo()
        {
            CityGoal goal = GoalManager.Instance.ActiveGoal;
            string reward = GoalManager.Instance.GetCurrentRewardInfo();
            return new (string context, string header)[]
            {
                ($"<size=23>#Star{goal.Description} \n\n</size><size=20>#Target{goal.GetProgress()} \n#Cup{reward}</size>",
                    "<size=25>Star Quest</size>")
            };
        }
    }
}
