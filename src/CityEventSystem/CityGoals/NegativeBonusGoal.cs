/*
 * A BonusGoal that counts only NegativeEnvironmentBonus entries from the last build.
 */
using GridSystem.TileBonuses;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public class NegativeBonusGoal : BonusGoal<NegativeEnvironmentBonus>
    {
        public NegativeBonusGoal(GoalInfo goalInfo) : base(goalInfo)
        {
        }
    }
}
