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

        /// <summary>
        /// Adds seven tourism score and puts one card each of ids 2058 and 2059 into the hand.
        /// </summary>
        public override void OnStart()
        {
            ResourceManager.Instance.AddScore(QuestScores.Tourism * 7);
            HandManager hi = HandManager.Instance;
            DeckManager ci = DeckManager.Instance;
            Card c1 = ci.CreateCard(2058);
            hi.AddCard(c1, true);
            Card c2 = ci.CreateCard(2059);
            hi.AddCard(c2, true);
        }
    }
}
