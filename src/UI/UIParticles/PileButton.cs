/*
 * Opens the deck inspection panel with the discard pile when this control is clicked or submitted,
 * and supplies its tooltip from a serialized title and text pair.
 */
using CardSystem;
using Classes;
using Interfaces;
using Managers;
using ScriptableObjects;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class PileButton : Selectable, IPointerClickHandler, ISubmitHandler, IPointerStringInfo
    {
        [SerializeField] private TitleAndText text;

        public bool StringInfoDisplayable()
        {
            return true;
        }

        /// <summary>
        /// The body text comes first and the title second, the same order other tooltip providers
        /// use.
        /// </summary>
        public (string, string)[] PointerInfo()
        {
            return new[] { (text.text.ToString(), text.title.ToString()) };
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Click();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Click();
        }

        /// <summary>
        /// Returns early on an empty discard pile, and hands the cards to the panel before opening
        /// it.
        /// </summary>
        private static void Click()
        {
            var cards = DeckManager.Instance.DiscardPile;
            if (cards.Count < 1)
                return;
            DeckInspectPanel.Instance.SetCards(cards);
            UIManager.Instance.OpenPanel(DeckInspectPanel.Instance);
        }
    }
}
