/*
 * On start, calls CardActions.GenerateCardToHand twice with id 3003, so two such cards reach the
 * hand.
 */
using static Events.CardActions;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class RacingEvent : Festival
    {
        public RacingEvent(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            for (int i = 0; i < 2; i++)
            {
                GenerateCardToHand(3003);
            }
        }
    }
}
