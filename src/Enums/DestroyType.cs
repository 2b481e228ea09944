/*
 * Declares five destroy triggers; None is 0, the default value.
 */
namespace Enums
{
    public enum DestroyType
    {
        None,
        OnCardPlay,
        OnDiscard,
        OnCoinHead,
        OnCoinTail
    }
}
