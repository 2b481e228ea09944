/*
 * City upgrade with a one-time effect when gained: it removes every card with id 1002 from the
 * deck, the discard pile and the hand, then draws one extra card.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using ScriptableObjects;
using SaveSystem.DataTypes;
using UnityEngine.Events;

namespace Actions
{
    public class Dynamite : CityUpgrade
    {
        public Dynamite(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            var deckCards = DeckManager.Instance.Deck.FindCards(1002);
            var discardCards = DeckManager.Instance.DiscardPile.FindCards(1002);
            var handCards = HandManager.Instance.Hand.FindCards(1002);
            // Deck and discard copies are removed through the deck manager, and copies in hand are
            // destroyed through the hand manager.
            foreach (var card in deckCards)
            {
                DeckManager.Instance.RemoveCardFromDeck(card);
            }
            foreach (var card in discardCards)
            {
                DeckManager.Instance.RemoveCardFromDiscardPile(card);
            }
            foreach (var card in handCards)
            {
                HandManager.Instance.DestroyCard(card);
            }
            // The single draw happens however many cards were removed, including none.
            DeckManager.Instance.DrawCard(true,true);
        }
    }
}
