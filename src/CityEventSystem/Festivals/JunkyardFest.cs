/*
 * On start, removes up to four random cards from the discard pile, stopping once it is empty. It
 * then adds four random cards from the run's active sets to the hand.
 */
using System.Linq;
using CardSystem;
using Classes;
using Managers;
using ScriptableObjects.CardInfos;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class JunkyardFest : Festival
    {
        public JunkyardFest(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 4; i++)
            {
                var cards = DeckManager.Instance.DiscardPile;
                if (cards.Count < 1) break;
                DeckManager.Instance.RemoveCardFromDiscardPile(cards.PickRandom());
            }
            for (int i = 0; i < 4; i++)
            {
                // The candidate list is rebuilt and sampled on each pass, so the same card id can
                // come up more than once.
                CardInfo card = DeckManager.Instance.FindCards(RunManager.Instance.ActiveSets,false).ToList().PickRandom();
                HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(card.id),true);
            }
        }
    }
}
