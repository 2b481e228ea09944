/*
 * Plays the SoundManager's inspect sound on hover and its click sound at 0.7 volume for any UI
 * object, with no interactable check.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class CustomUI : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
    {
        private AudioClip _click;
        private AudioClip _inspect;
        private void Start()
        {
            // Clips are cached once in Start from SoundManager.Instance.
            _click = Managers.SoundManager.Instance.buttonClick;
            _inspect = Managers.SoundManager.Instance.buttonInspect;
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            Managers.SoundManager.Instance.PlayClip(_inspect, 1f);
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            Managers.SoundManager.Instance.PlayClip(_click, 0.7f);
        }
    }
}
