/*
 * Declares two upgrade kinds; Standard is 0, the default value.
 */
namespace Enums
{
    public enum UpgradeType
    {
        Standard,
        Perk
    }
}
