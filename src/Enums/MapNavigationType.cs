/*
 * Declares two navigation modes; Tile is 0, the default value.
 */
namespace Enums
{
    public enum MapNavigationType
    {
        Tile,
        Building
    }
}
