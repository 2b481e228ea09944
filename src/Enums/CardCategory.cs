/*
 * Declares a single member, None, which is 0 and the default.
 */
namespace Enums
{
    public enum CardCategory
    {
        None
    }
}
