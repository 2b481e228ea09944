/*
 * Declares seven letter-named sets; A is 0, T is 6.
 */
namespace Enums
{
    public enum CardSet
    {
        A,
        B,
        C,
        D,
        E,
        I,
        T
    }
}
