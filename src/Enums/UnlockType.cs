namespace Enums
{
    public enum UnlockType
    {
        Card,
        CardToDeck,
        CardToHand,
        Deck,
        DeskObject,
        Festival,
        GameMode,
        MainBuilding,
        SetUnlock,
        StartingOfficer,
        StartingProject,
        StartingResource,
        Upgrade
    }
}
