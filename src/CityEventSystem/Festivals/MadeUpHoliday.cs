/*
 * On start, spends three Water and three Electricity, then calls ChangeMaxMoneyBy(1, 7) three
 * times, applying each raise separately.
 */
using Classes;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class MadeUpHoliday : Festival
    {
        public MadeUpHoliday(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            ResourceManager manager = ResourceManager.Instance;
            manager.SpendResource(CityResources.Water * 3);
            manager.SpendResource(CityResources.Electricity * 3);
            for (int i = 0; i < 3; i++)
                manager.ChangeMaxMoneyBy(1,7);
        }
    }
}
