/*
 * On start, discards the whole hand and then draws four. Drawing first would have discarded the
 * new cards too.
 */
using CardSystem;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class MeditationDay : Festival
    {
        public MeditationDay(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }
        
        public override void OnStart()
        {
            HandManager.Instance.DiscardHand();
            DeckManager.Instance.DrawCard(4);
        }
    }
}
