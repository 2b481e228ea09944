/*
 * On start, adds two new copies of card 2006 to the deck rather than the hand and grants one
 * Safety. Nothing is undone when the festival ends.
 */
using CardSystem;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class FireAwarenessDay : Festival
    {
        public FireAwarenessDay(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 2; i++)
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(2006));
            ResourceManager.Instance.AddResource(CityResources.Safety);
        }
    }
}
