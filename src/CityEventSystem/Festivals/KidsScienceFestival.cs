/*
 * On start, creates two copies of card 2010: one goes straight into the hand, the other into the
 * deck.
 */
using CardSystem;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class KidsScienceFestival : Festival
    {
        public KidsScienceFestival(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2010), true);
            DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(2010));
        }
    }
}
