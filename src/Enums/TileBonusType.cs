/*
 * Declares tile bonuses fixed at 0 to 2; None follows as 3.
 */
namespace Enums
{
    public enum TileBonusType
    {
        PositiveEnvironment = 0,
        NegativeEnvironment = 1,
        SafetyBonus = 2,
        None
    }
}
