/*
 * Declares fourteen goal kinds; Population is 0, the default, and UnlockSet is 13.
 */
namespace Enums
{
    public enum GoalType
    {
        Population,
        CardPlay,
        Resource,
        Objective,
        PositiveBonus,
        NegativeBonus,
        CardDestroy,
        CardDiscard,
        Overbuild,
        Button,
        Festival,
        Upgrade,
        ComboPlay,
        UnlockSet
    }
}
