/*
 * On start, adds five population and puts a newly created card 1050 into the hand. There is no end
 * effect.
 */
using CardSystem;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class PublicTransportDay : Festival
    {
        public PublicTransportDay(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }
        
        public override void OnStart()
        {
            ResourceManager.Instance.AddPopulation(5);
            HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(1050), true);
        }
    }
}
