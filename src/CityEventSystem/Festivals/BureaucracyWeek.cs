/*
 * Lowers mayor perk cost by two while the festival runs. OnEnd adds the same two back, so the
 * start and end amounts must match.
 */
using PerkSystem;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class BureaucracyWeek : Festival
    {
        public BureaucracyWeek(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            MayorPerkManager.Instance.ChangeCostBy(-2);
        }

        public override void OnEnd()
        {
            MayorPerkManager.Instance.ChangeCostBy(2);
        }
    }
}
