/*
 * On start, adds two new copies of card 2011 to the deck, not the hand, and grants two
 * Electricity.
 */
using CardSystem;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class SavingsAwareness : Festival
    {
        public SavingsAwareness(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 2; i++)
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(2011));
            ResourceManager.Instance.AddResource(CityResources.Electricity * 2);
        }
    }
}
