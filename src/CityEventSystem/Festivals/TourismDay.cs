/*
 * While running, each played quest card of type T grants the tourism quest score and calls Notify.
 * Every other card is ignored.
 */
using CardSystem;
using CardSystem.Cards;
using Classes;
using Enums;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class TourismDay : Festival, ICardPlayEvent
    {
        public TourismDay(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            HandManager.Instance.AddCardPlayListener(this);
        }

        public override void OnEnd()
        {
            HandManager.Instance.DeleteCardPlayListener(this);
        }
        
        public void OnCardPlay(Card card)
        {
            // Non-quest cards fail the pattern match first, so GetQuestType is only called on a
            // QuestCard.
            if (card is not QuestCard questCard || questCard.GetQuestType() != CardSet.T) return;
            ResourceManager.Instance.AddScore(QuestScores.Tourism);
            Notify();
        }
        
        /// <summary>
        /// OnStart runs after the countdown is restored, to register the listener again.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
