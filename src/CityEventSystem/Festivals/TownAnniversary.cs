/*
 * On start, puts two new copies of card 2060 into the hand and calls ChangeMaxMoneyBy(1, 7) once.
 */
using CardSystem;
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class TownAnniversary : Festival
    {
        public TownAnniversary(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 2; i++)
                HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2060), true);

            ResourceManager.Instance.ChangeMaxMoneyBy(1,7);
        }
    }
}
