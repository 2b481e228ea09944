/*
 * Card view that can be filled from a card definition, a live card, a festival or a city upgrade.
 * Each Set writes the name, description and icon, and the card overloads also write cost and
 * countdown. Start decides once whether the description is visible. A pointer press or submit adds
 * a new card to the hand when DrawOnClick is on.
 */
using Actions;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.Festivals;
using Classes;
using ScriptableObjects.CardInfos;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Card = CardSystem.Cards.Card;

namespace UI
{
    public class UICard : Selectable, 
        ISubmitHandler
    {
        [SerializeField] private TMP_Text cardName;
        [SerializeField] private TMP_Text desc;
        [SerializeField] private TMP_Text cost;
        [SerializeField] private TMP_Text countdown;
        [SerializeField] private Image cardIcon;
        [SerializeField] private Color mentionColor;
        
        /// <summary>
        /// When true, a press or submit creates a card from _cardId and adds it to the hand.
        /// </summary>
        public bool DrawOnClick = false;
        
        /// <summary>
        /// Only Set(CardInfo) writes this. After the other Set overloads, a draw uses an id from an
        /// earlier CardInfo, or 0.
        /// </summary>
        private int _cardId;
        
        
        protected override void Start()
        {
            base.Start();

            // Visibility is decided once at Start, from whether card events or custom requirements
            // are active.
            desc.gameObject.SetActive(
                DeckManager.Instance.CardEventsActive ||
                DeckManager.Instance.CustomReqsActive);
        }

        public void Set(CardInfo cardInfo)
        {
            _cardId = cardInfo.id;
            cardName.text = cardInfo.cardName.ToString();
            // First builds the building resource line. The next statement replaces it with the
            // resource-and-score line for QBuildingCardInfo and otherwise keeps it.
            desc.text = cardInfo is BuildingCardInfo building
                ? $"{StringMethods.HandleIcons(StringMethods.GetResourceTextOfCard(building))}\n{StringMethods.HandleNames(cardInfo.description.ToString(), mentionColor)}"
                : StringMethods.HandleNames(cardInfo.description.ToString(), mentionColor);
            desc.text = cardInfo is QBuildingCardInfo qBuilding
                ? $"{StringMethods.HandleIcons(StringMethods.GetResourceAndScoreTextOfCard(qBuilding))}\n{StringMethods.HandleNames(cardInfo.description.ToString(), mentionColor)}"
                : desc.text;
            cost.text = "$"+cardInfo.cost;
            // Non-quest cards get an empty countdown.
            countdown.text = cardInfo is QuestCardInfo quest ? ""+quest.countdown : "";
            cardIcon.sprite = cardInfo.cardIcon;
        }

        public void Set(Card card)
        {  
            cardName.text = card.GetName();
            desc.text = card is BuildingCard building
                ? $"{StringMethods.HandleIcons(StringMethods.GetResourceTextOfCard(building))}\n{StringMethods.HandleNames(card.GetDescription(), mentionColor)}"
                : StringMethods.HandleNames(card.GetDescription(), mentionColor);
            desc.text = card is QBuildingCard qBuilding
                ? $"{StringMethods.HandleIcons(StringMethods.GetResourceAndScoreTextOfCard(qBuilding))}\n{StringMethods.HandleNames(card.GetDescription(), mentionColor)}"
                : desc.text;
            cost.text = "$"+card.GetCost();
            countdown.text = card is QuestCard quest ? ""+quest.GetCountdown() : "";
            cardIcon.sprite = card.GetIcon();
        } 
        
        /// <summary>
        /// The festival and upgrade overloads leave cost and countdown untouched, so those fields
        /// keep values from any earlier Set.
        /// </summary>
        public void Set(Festival fest)
        {  
            cardName.text = fest.Name.ToString();
            desc.text = StringMethods.HandleNames(fest.Description.ToString(), mentionColor);
            cardIcon.sprite = fest.Icon;
        }  
        
        public void Set(CityUpgrade upg)
        {  
            cardName.text = upg.Name.ToString();
            desc.text = StringMethods.HandleNames(upg.Description.ToString(), mentionColor);
            cardIcon.sprite = upg.Icon;
        }

        /// <summary>
        /// Acts on press, not on release.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnClick();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            OnClick();
        }

        private void OnClick()
        {
            if (DrawOnClick)
            {
                HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(_cardId), true);
            }
        }
    }
}
