/*
 * On start, draws two cards from the deck and grants one officer. The festival has no end or
 * per-turn effect.
 */
using CardSystem;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class MayorDay : Festival
    {
        public MayorDay(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            DeckManager.Instance.DrawCard(2);
            ResourceManager.Instance.AddOfficer(1);
        }
    }
}
