/*
 * On start, creates three cards with id 2043 and places each one directly in the hand. Nothing
 * happens at the end.
 */
using CardSystem;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class OilSearchDay : Festival
    {
        public OilSearchDay(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 3; i++)
            {
                HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2043), true);
            }
        }
    }
}
