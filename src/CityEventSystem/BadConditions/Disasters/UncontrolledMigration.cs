/*
 * Each turn, adds a new card built from the stored id to the hand, spends one random city resource
 * and notifies the player.
 */
using CardSystem;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class UncontrolledMigration : Disaster
    {
        /// <summary>
        /// Card id handed to DeckManager.CreateCard on every turn.
        /// </summary>
        private readonly int _cardId;
        public UncontrolledMigration(DisasterInfo titleAndText, int cardId, CityResources resources) : base(titleAndText)
        {
            _cardId = cardId;
        }

        public override void OnEveryTurn()
        {
            HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(_cardId), true);
            var randomResource = CityResources.RandomOne();
            ResourceManager.Instance.SpendResource(randomResource);
            
            Notify();
        }
    }
}
