/*
 * While running, rewards each played quest card of type E with the education quest score and a
 * Notify call. All other cards are ignored.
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
    public class EducationDay : Festival, ICardPlayEvent
    {
        public EducationDay(FestivalInfo titleAndText) : base(titleAndText)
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
            if (card is not QuestCard questCard || questCard.GetQuestType() != CardSet.E) return;
            ResourceManager.Instance.AddScore(QuestScores.Education);
            Notify();
        }
        
        /// <summary>
        /// The card-play listener is not part of EventData, so loading calls OnStart after
        /// restoring the countdown to register it again.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
