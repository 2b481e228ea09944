/*
 * Declares four directions with fixed values: Down 0, Right 1, Up 2, Left 3.
 */
namespace Enums
{
    public enum Direction
    {
        Down = 0,
        Right = 1,
        Up = 2,
        Left = 3
    }
}
