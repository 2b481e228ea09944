/*
 * Declares three highlight states; Default is 0, the default value.
 */
namespace Enums
{
    public enum CardHighlightState
    {
        Default,
        Playable,
        Blocked
    }
}
