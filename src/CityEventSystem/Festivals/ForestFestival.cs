/*
 * On start, removes up to three random zero-cost Road cards from the deck, then grants three
 * Environment whether or not any were removed.
 */
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using Enums;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class ForestFestival : Festival
    {
        public ForestFestival(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 3; i++)
            {
                // Searched again on each pass because the previous removal changed the deck. The
                // loop stops early when none remain.
                var cards = DeckManager.Instance.Deck.FindCards(CardType.Road).Where(c => c.GetCost() == 0).ToList();
                if (cards.Count < 1) break;
                DeckManager.Instance.RemoveCardFromDeck(cards.PickRandom());
            }
            ResourceManager.Instance.AddResource(CityResources.Environment * 3);
        }
    }
}
