/*
 * A popup that shows a title and body and closes through the public CloseIt. It closes itself
 * after 10 seconds only while gamepad mode is active. Localize redraws the text from stored
 * localized values until the popup closes.
 */
using Classes;
using DG.Tweening;
using Interfaces;
using Managers;
using TMPro;
using UnityEngine;

namespace UI.UIParticles
{
    public class MessagePopupWithButton : MonoBehaviour, ILocalize
    {
        [SerializeField] private TMP_Text header;

        [SerializeField]
        private TMP_Text context;

        private LocalizedTitle _head;
        private LocalizedText _desc;
        private float _lifeTime;
        private float _timer;
        private bool _finished;

        // Start is called before the first frame update
        private void Start()
        {
            transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }

        public void ShowMessage(LocalizedTitle head, LocalizedText text)
        {
            _head = head;
            _desc = text;
            ShowMessage(head.ToString(), text.ToString());
        }

        /// <summary>
        /// The lifetime is fixed at 10 seconds. Unlike the other overloads' callers, the body text
        /// is shown as given, with no name handling.
        /// </summary>
        public void ShowMessage(string head, string text)
        {
            context.text = text;
            header.text = head;
            _lifeTime = 10;
            _timer = 0;

            gameObject.SetActive(true);
        }

        void Update()
        {
            // The timer does not advance outside gamepad mode, so with mouse input the popup stays
            // until CloseIt is called.
            if (!InputManager.GamepadModeActive)
                return;
            _timer += Time.deltaTime;
            if (_timer >= _lifeTime && !_finished)
            {
                _finished = true;
                _head = null;
                _desc = null;
                CloseIt();
            }
        }

        /// <summary>
        /// Shrinks over half a second, then destroys the object as soon as the tween completes.
        /// </summary>
        public void CloseIt()
        {
            transform.DOScale(0f, 0.5f).SetEase(Ease.InBounce)
                .OnComplete(() => Destroy(gameObject));
        }

        public void Localize()
        {
            if (_head == null || _desc == null)
                return;
            context.text = _desc.ToString();
            header.text = _head.ToString();
        }
    }
}
