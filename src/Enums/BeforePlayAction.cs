/*
 * Declares five before-play choices; DirectPlay is 0, the default value.
 */
namespace Enums
{
    public enum BeforePlayAction
    {
        DirectPlay,
        Confirm,
        DiscardCard,
        DestroyCard,
        DuplicateCard
    }
}
