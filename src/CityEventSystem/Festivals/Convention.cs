/*
 * Fires once on start: adds seven times the tourism quest score, then creates two cards by id
 * through DeckManager and puts them straight into the hand rather than the deck.
 */
using Classes;
using CardSystem;
using CardSystem.Cards;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class Convention : Festival
    {
        public Convention(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            ResourceManager.Instance.AddScore(QuestScores.Tourism * 7);
            HandManager handManager = HandManager.Instance;
            DeckManager deckManager = DeckManager.Instance;
            handManager.AddCard(deckManager.CreateCard(2058), true);
            handManager.AddCard(deckManager.CreateCard(2059), true);
        }
    }
}
