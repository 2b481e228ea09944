/*
 * On start, swaps out the whole hand: it discards every card and draws as many new ones as were
 * held.
 */
using CardSystem;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
    public class UtterlyRuinedPlans : Disaster
    {
        public UtterlyRuinedPlans(DisasterInfo disasterInfo) : base(disasterInfo) { }

        public override void OnStart()
        {
            // The count is read before discarding, so five cards in hand mean five cards drawn.
            var count = HandManager.Instance.Hand.Count;
            HandManager.Instance.DiscardHand();
            DeckManager.Instance.DrawCard(count, true, true);
        }
    }
}
