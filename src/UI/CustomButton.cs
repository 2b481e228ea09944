/*
 * Plays the SoundManager's inspect sound on hover and its click sound at 0.7 volume, but only
 * while the sibling Button is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class CustomButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
    {
        private AudioClip _click;
        private AudioClip _inspect;
        private Button _button;

        private void Start()
        {
            // The clips are read once in Start, so SoundManager.Instance must exist by then, and
            // later reassignment of its clips is not picked up.
            _button = GetComponent<Button>();
            _click = Managers.SoundManager.Instance.buttonClick;
            _inspect = Managers.SoundManager.Instance.buttonInspect;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_button.interactable)
                Managers.SoundManager.Instance.PlayClip(_inspect, 1f);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_button.interactable)
                Managers.SoundManager.Instance.PlayClip(_click, 0.7f);
        }
    }
}
