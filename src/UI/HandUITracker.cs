/*
 * Shows the hand while the pointer is over this UI element and hides it when the pointer leaves,
 * only while HandManager reports the hand active.
 */
using CardSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class HandUITracker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!HandManager.Instance.Active)
                return;
            HandManager.Instance.EnableHand();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!HandManager.Instance.Active)
                return;
            HandManager.Instance.DisableHand();
        }
    }
}
