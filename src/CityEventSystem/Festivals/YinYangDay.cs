/*
 * On start, adds to the hand one random building card with positive environment and one with
 * negative environment, both picked from all cards DeckManager holds.
 */
using System.Linq;
using CardSystem;
using Classes;
using Enums;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class YinYangDay : Festival
    {
        public YinYangDay(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            // The && short-circuits, so the cast to BuildingCardInfo runs only for Building cards.
            // Cards with environment exactly 0 land in neither list.
            var postiveList = DeckManager.Instance.AllCards.Where(c =>
                c.CardType() == CardType.Building && ((ScriptableObjects.CardInfos.BuildingCardInfo)c).resources.environment > 0).ToList();
            var negativeList = DeckManager.Instance.AllCards.Where(c =>
                c.CardType() == CardType.Building && ((ScriptableObjects.CardInfos.BuildingCardInfo)c).resources.environment < 0).ToList();
            
            HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(postiveList.PickRandom().id), true);
            HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(negativeList.PickRandom().id), true);
        }
    }
}
