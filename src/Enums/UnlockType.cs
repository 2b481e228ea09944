/*
 * Declares thirteen unlock kinds; Card is 0 and StartingResource is 12.
 */
namespace Enums
{
    public enum UnlockType
    {
        Card,
        CardToDeck,
        CardToHand,
        Festival,
        Upgrade,
        Deck,
        DeskObject,
        GameMode,
        MainBuilding,
        SetUnlock,
        StartingOfficer,
        StartingProject,
        StartingResource
    }
}
