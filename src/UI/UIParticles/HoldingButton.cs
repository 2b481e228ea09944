/*
 * Fires its event after the left mouse button is held on it for holdTime seconds, filling a slider
 * image as progress. A submit from keyboard or gamepad fires it at once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UI.UIParticles
{
	[RequireComponent(typeof(Button))]
	public class HoldingButton : MonoBehaviour,IPointerDownHandler,IPointerExitHandler,IPointerUpHandler,ISubmitHandler
	{
		[SerializeField]
		private UnityEvent _onClick = new UnityEvent();

		[SerializeField]
		private Image sliderImage;

		[SerializeField]
		private Image sliderBg;
		[SerializeField]
		private float holdTime = 1.5f;
        private Button _button;

		/// <summary>
		/// Seconds held so far; Update resets it to zero whenever the button is not being held.
		/// </summary>
		private float _timer;
		private bool _holding;

        
        private void Update()
        {
	        if (_holding)
		        _timer += Time.deltaTime;
	        else
		        _timer = 0;
	        sliderBg.enabled = _holding;
			
	        // Progress fraction; with holdTime 1.5, a hold of 0.75 s gives a fill of 0.5.
	        sliderImage.fillAmount = _timer / holdTime;
	        if (_timer < holdTime)
		        return;
	        
	        // Resetting rather than stopping means that a continued hold fires again every
	        // holdTime seconds.
	        _timer = 0;
	        _onClick.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
	        _holding = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
	        // Only the left button starts a hold, and right or middle presses clear it.
	        _holding = eventData.button == PointerEventData.InputButton.Left;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
	        _holding = false;
        }
        public void OnSubmit(BaseEventData eventData)
        {
	        _onClick.Invoke();
        }
	}
}
