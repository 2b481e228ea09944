/*
 * While running, grants the industry quest score and calls Notify for each played non-action card
 * from set I, so building and quest cards of that set both qualify.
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
    public class IndustryDay : Festival, ICardPlayEvent
    {
        public IndustryDay(FestivalInfo titleAndText) : base(titleAndText)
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
            // Action cards are skipped even when their set is I.
            if(card is ActionCard || card.GetCardSet() != CardSet.I) return;
            ResourceManager.Instance.AddScore(QuestScores.Industry);
            Notify();
        }
        
        /// <summary>
        /// OnStart registers the listener again after loading.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
