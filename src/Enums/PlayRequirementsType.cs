/*
 * Declares eight play requirement kinds; PlayedCardInTurn is 0 and TypeCardsInDiscardPile is 7.
 */
namespace Enums
{
    public enum PlayRequirementsType
    {
        PlayedCardInTurn,
        PlayedBuildingCardInTurn,
        MaxCardInHand,
        MinCardInHand,
        CountOfResourceOwned,
        CountOfCardsInDiscardPile,
        OfficerCount,
        TypeCardsInDiscardPile
    }
}
