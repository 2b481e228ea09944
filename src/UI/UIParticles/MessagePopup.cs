/*
 * A popup that bounces in, shows a title and body, and shrinks and destroys itself once its
 * lifetime passes. Entering it with the pointer restarts the countdown. While the popup is alive,
 * Localize redraws the text from the stored localized values.
 */
using Classes;
using DG.Tweening;
using Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.UIParticles
{
    public class MessagePopup : MonoBehaviour, IPointerEnterHandler, ILocalize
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

        /// <summary>
        /// Stores the localized objects so Localize can redraw in a new language, then displays
        /// their current strings.
        /// </summary>
        public void ShowMessage(LocalizedTitle head, LocalizedText text, float lifeTime)
        {
            _head = head;
            _desc = text;
            ShowMessage(head.ToString(), text.ToString(), lifeTime);
        }

        /// <summary>
        /// Resets the timer so each call restarts the lifetime. The body text passes through
        /// HandleNames with black before it is shown.
        /// </summary>
        public void ShowMessage(string head, string text, float lifeTime)
        {
            context.text = text.HandleNames(Color.black);
            header.text = head;
            _lifeTime = lifeTime;
            _timer = 0;

            gameObject.SetActive(true);
        }

        void Update()
        {
            _timer += Time.deltaTime;
            // The _finished flag makes the exit run only once. Clearing the localized values stops
            // later Localize calls from rewriting text that is already closing.
            if (_timer >= _lifeTime && !_finished)
            {
                _finished = true;
                _head = null;
                _desc = null;
                // The destroy is further delayed by 0.5 s after the 0.4 s shrink.
                transform.DOScale(0f, 0.4f).SetEase(Ease.InBounce)
                    .OnComplete(() => Destroy(gameObject, 0.5f));
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // This only resets the timer, so hovering after the exit has begun does not bring the
            // popup back.
            _timer = 0;
        }

        /// <summary>
        /// Does nothing for popups shown from plain strings, or for popups that have already
        /// closed.
        /// </summary>
        public void Localize()
        {
            if (_head == null || _desc == null)
                return;
            context.text = _desc.ToString().HandleNames(Color.black);
            header.text = _head.ToString();
        }
    }
}
