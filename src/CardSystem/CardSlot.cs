/*
 * Holds one card and forwards mouse clicks and hovers to its SlotManager. It also tells the
 * pointer tooltip whether the held card has card or perk info to show.
 */
using CardSystem.Cards;
using Classes;
using GridSystem;
using Interfaces;
using UnityEngine;

namespace CardSystem
{
    public class CardSlot : MonoBehaviour, IPointerCardInfo
    {
        public ICardSlotManager SlotManager;
        public Card card;
        public bool clickable;
        /// <summary>
        /// Links the card back to this slot and reparents it here. It then resets the card's local
        /// position and rotation so it sits exactly on the slot.
        /// </summary>
        public void SetCardToSlot(Card c)
        {
            card = c;
            card.Slot = this;
            var cardTransform = card.gameObject.transform;
            cardTransform.parent = transform;
            cardTransform.localPosition = Vector3.zero;
            cardTransform.rotation = Quaternion.identity;
        }

        public void OnMouseDown()
        {
            // Returns early only when the slot is not clickable and gamepad mode is on; every
            // other click is forwarded.
            if(!clickable && Managers.InputManager.GamepadModeActive) return;
            SlotManager.OnCardClicked(this);
        }

        public void OnMouseEnter()
        {
            if(Managers.InputManager.GamepadModeActive) return;
            SlotManager.OnCardInspect(this);
        }

        public void OnMouseExit()
        {
            if(Managers.InputManager.GamepadModeActive) return; 
            SlotManager.OnCardInspectEnd(this);
        }

        public bool CardInfoDisplayable() { return card != null && card.GetDescription().HaveCardInfo(); }

        public bool StringInfoDisplayable() { return card != null && card.GetDescription().HavePerkInfo(); }
        public (string, string)[] PointerInfo() { return card.GetDescription().FindInfosInText(); }
        public string PointerCardInfo() { return card.GetDescription(); }
    }
}
