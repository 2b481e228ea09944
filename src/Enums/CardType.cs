/*
 * Declares nine card types; Building is 0, so it is the default.
 */
namespace Enums
{
    public enum CardType
    {
        Building,
        Road,
        Demolition,
        Action,
        Crisis,
        Quest,
        QBuilding,
        EndGameBuilding,
        EndGameAction
    }
}
