/*
 * A BonusGoal that counts only PositiveEnvironmentBonus entries from the last build.
 */
using GridSystem.TileBonuses;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class PositiveBonusGoal : BonusGoal<PositiveEnvironmentBonus>
    {
        public PositiveBonusGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }
    }
}
