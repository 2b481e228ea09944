/*
 * Declares three map enlarge triggers; Turn is 0, the default value.
 */
namespace Enums.ModeSystem
{
    public enum MapEnlargeType
    {
        Turn,
        EmptyTile,
        FilledRate
    }
}
