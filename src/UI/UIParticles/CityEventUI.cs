/*
 * Shows one city event as a selectable icon with a countdown, secondary text and a pulsing warning
 * badge. Initialize binds the widget to an event, picks the icon by the event's concrete type, and
 * subscribes NotifyAnim to the event's notifications. When the event later signals, the widget
 * plays a sound and shakes. Hovering or selecting it shrinks the warning away, and clicking or
 * submitting opens the disaster handling panel, but only for solvable disasters. The tooltip text
 * comes from PointerInfo, which adds a click hint under the same solvable condition.
 */
using Actions;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using DG.Tweening;
using Interfaces;
using TMPro;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class CityEventUI : Selectable, IPointerStringInfo, IPointerClickHandler, ISubmitHandler
    {
        [SerializeField] private AudioClip clip;
        /// <summary>
        /// The event set by Initialize; PointerInfo and Click read it, so Initialize must run
        /// before either.
        /// </summary>
        private BaseEvent _event;

        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private Image warningImage;

        [SerializeField]
        private TMP_Text countdown;

        [SerializeField]
        private TMP_Text secondaryInfo;

        [SerializeField]
        private bool showClickToManage;

        [SerializeField]
        private LocalizedText clickToManage;

        /// <summary>
        /// Reset to false in Initialize, so only a disaster whose solvable flag is set can turn it
        /// back on.
        /// </summary>
        private bool _solvable = true;
        /// <summary>
        /// Guards against starting a second shake while one is still running.
        /// </summary>
        private bool _notifyActive;
        private Vector3 _originalScale;
        private Vector3 _warningOriginalScale;
        private Vector3 _warningScaleTarget;

        /// <summary>
        /// Captures the resting scales before any tween changes them, then starts an endless yoyo
        /// that pulses the warning badge between 1x and 1.5x once per second.
        /// </summary>
        protected override void Start()
        {
            _originalScale = transform.localScale;
            _warningOriginalScale = warningImage.transform.localScale;
            _warningScaleTarget = _warningOriginalScale * 1.5f;
            warningImage.transform.DOScale(_warningScaleTarget, 1)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// Runs on every enable, so the icon replays its entrance each time the widget is shown.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            var imagetransform = iconImage.transform.GetComponent<RectTransform>();
            // The scale starts at zero so the scale tween grows the icon from nothing.
            imagetransform.localScale = Vector3.zero;
            imagetransform.localPosition = Vector3.zero;
            // With From(), the icon flies in from anchored position (-1000, 170) to where it sits
            // now, over 1.5 seconds.
            imagetransform.DOAnchorPos(new Vector3(-1000, 170, 0), 1.5f)
                .From()
                .SetEase(Ease.OutQuad);
            // Overshoots to 2x in one second, then settles back to 1x in another second.
            imagetransform.DOScale(Vector3.one * 2, 1)
                .SetEase(Ease.OutQuad)
                .OnComplete(() => imagetransform.DOScale(Vector3.one, 1));
        }

        public void Initialize(BaseEvent myEvent)
        {
            _event = myEvent;
            _solvable = false;
            if (myEvent is Disaster disaster)
            {
                iconImage.sprite = disaster.Icon;
                _solvable = disaster.solvable;
            }
            else if (myEvent is CityUpgrade cityUpgrade)
            {
                iconImage.sprite = cityUpgrade.SmallIcon;
            }
            else if (myEvent is CityEventSystem.Festivals.Festival festival)
            {
                iconImage.sprite = festival.SmallIcon;
            }

            // Clearing first means this widget becomes the event's only notify listener, and
            // rebinding never adds a duplicate.
            _event.NotifyListeners.RemoveAllListeners();
            _event.NotifyListeners.AddListener(NotifyAnim);

            // Counts of 1 or less show nothing, and counts above 999 show an infinity sign; for
            // example 5 shows "5", 1 shows "", and 1500 shows "∞".
            if (myEvent is ICountdownInfo cd && cd.GetCountdown() > 1)
                countdown.text = cd.GetCountdown() <= 999 ? cd.GetCountdown().ToString() : "∞";
            else
                countdown.text = "";
            if (myEvent is IEventStringInfo info)
                secondaryInfo.text = info.GetInfo();
            else
                secondaryInfo.text = "";
        }

        /// <summary>
        /// Plays the clip and shakes the scale for half a second, then restores the scale recorded
        /// in Start so that repeated shakes cannot leave it drifted.
        /// </summary>
        private void NotifyAnim()
        {
            if (_notifyActive)
                return;
            _notifyActive = true;
            Managers.SoundManager.Instance.PlayClip(clip);
            transform.DOShakeScale(0.5f, 1, 10).OnComplete(() =>
            {
                transform.localScale = _originalScale;
                _notifyActive = false;
            });
        }

        //interfaces
        public bool StringInfoDisplayable()
        {
            return true;
        }

        /// <summary>
        /// Returns a single pair with the description first and the event name second; the bold,
        /// coloured hint is appended only when the inspector flag is on and the event is solvable.
        /// </summary>
        public (string, string)[] PointerInfo()
        {
            var click = "";
            if (showClickToManage && _solvable)
                click = " \n \n<color=#610613><b>" + clickToManage + "</b></color>";
            return new[] { (_event.Description + click, _event.Name.ToString()) };
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Click();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            CloseWarning();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            CloseWarning();
        }

        /// <summary>
        /// Returns at once if the badge object is inactive; otherwise it shrinks the badge to zero
        /// and turns off its Image when the tween ends.
        /// </summary>
        private void CloseWarning()
        {
            if (!warningImage.gameObject.activeSelf)
                return;
            warningImage.transform.DOScale(0f, 1).SetEase(Ease.InBounce)
                .OnComplete(() => { warningImage.enabled = false; });
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Click();
        }

        /// <summary>
        /// Events that are not disasters, and disasters that are not solvable, ignore the click.
        /// The disaster is handed to the panel before the panel opens.
        /// </summary>
        private void Click()
        {
            if (_event is not Disaster disaster || !disaster.solvable)
                return;
            DisasterHandlePanel.Instance.SetDisaster(disaster);
            Managers.UIManager.Instance.OpenPanel(DisasterHandlePanel.Instance);
        }
    }
}
