/*
 * Callback that passes listeners the CardSet value that was unlocked.
 */
using Enums;

namespace Interfaces
{
    public interface ISetUnlockEvent
    {
        public void OnSetUnlocked(CardSet set);
    }
}
