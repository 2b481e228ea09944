/*
 * Turns Input System actions into shared input state. A gamepad press switches to gamepad mode,
 * and a keyboard or mouse press switches back. Each change of mode is passed to the registered
 * IInputModuleChanged listeners. Shoulder, up, down, A and X presses go to the IGamepadInput set
 * as receiver and are dropped while none is set. Static properties also track idle time and the
 * additional UI navigation axis.
 */
using System.Collections.Generic;
using Interfaces;
using UnityEngine;

namespace Managers
{
    public class InputManager : MonoBehaviour
    {
        public static InputManager Instance { get; private set; }
        
        private PlayerControls _playerControls;
        /// <summary>
        /// Listeners told about each change between gamepad and keyboard/mouse mode, with the new
        /// mode as argument.
        /// </summary>
        private readonly List<IInputModuleChanged> _inputModuleChangedEvents = new List<IInputModuleChanged>();
        
        public IGamepadInput ActiveInputReceiver { get; private set; }
        
        /// <summary>
        /// Set at Awake from whether any joystick name is reported; after that it follows the last
        /// kind of device pressed.
        /// </summary>
        public static bool GamepadModeActive { get; private set; }
        /// <summary>
        /// Written on start, perform and cancel of UIAdditional, so it follows the axis value while
        /// held and after release.
        /// </summary>
        public static float AdditionalNavigation { get; private set; }
        
        /// <summary>
        /// Grows by the frame time in Update and is reset to 0 by any gamepad, keyboard or mouse
        /// press.
        /// </summary>
        public static float TimeSinceLastInput { get; private set; }
        
        public void AddInputModuleChangedEvent(IInputModuleChanged listener)
        {
	        _inputModuleChangedEvents.Add(listener);
        }
        
        public void RemoveInputModuleChangedEvent(IInputModuleChanged listener)
        {
	        _inputModuleChangedEvents.Remove(listener);
        }
        
        private void TriggerModuleChangedEvents()
        {
	        foreach (var inputModuleChanged in _inputModuleChangedEvents)
	        {
		        inputModuleChanged.OnInputModuleChanged(GamepadModeActive);
	        }
        }
        
        private void Awake()
        {
	        if (Instance == null)
	        {
		        Instance = this;
	        }
	        else
	        {
		        Destroy(gameObject);
	        }
	        
	        _playerControls = new PlayerControls();
	        // Each any-key action gets two handlers: one picks the input mode, the other resets
	        // the idle timer.
	        _playerControls.GamepadInputs.GamepadAnyKey.started += _ => SetGamepadMode(true);
	        _playerControls.GamepadInputs.KeyboardAnyKey.started += _ => SetGamepadMode(false);
	        _playerControls.GamepadInputs.MouseAnyKey.started += _ => SetGamepadMode(false);

	        _playerControls.GamepadInputs.GamepadAnyKey.started += _ => OnAnyKey();
	        _playerControls.GamepadInputs.KeyboardAnyKey.started += _ => OnAnyKey();
	        _playerControls.GamepadInputs.MouseAnyKey.started += _ => OnAnyKey();
	        
	        _playerControls.GamepadInputs.Left.started += _ => LeftShoulder();
	        _playerControls.GamepadInputs.Right.started += _ => RightShoulder();
	        _playerControls.GamepadInputs.Up.started += _ => UpButton();
	        _playerControls.GamepadInputs.Down.started += _ => DownButton();
	        _playerControls.GamepadInputs.A.started += _ => AButton();
	        _playerControls.GamepadInputs.X.started += _ => XButton();
	        
	        _playerControls.GamepadInputs.UIAdditional.started += context => AdditionalNavigation = context.ReadValue<float>();
	        _playerControls.GamepadInputs.UIAdditional.performed += context => AdditionalNavigation = context.ReadValue<float>();
	        _playerControls.GamepadInputs.UIAdditional.canceled += context => AdditionalNavigation = context.ReadValue<float>();
	        
	        GamepadModeActive = Input.GetJoystickNames().Length > 0;
	        
        }

        private void OnEnable()
        {
	        // Actions fire only while this component is enabled.
	        _playerControls.Enable();
        }

        private void OnDisable()
        {
	        _playerControls.Disable();
        }
        
        private void Update()
        {
	        TimeSinceLastInput += Time.deltaTime;
        }

        private void OnAnyKey()
        {
	        TimeSinceLastInput = 0;
        }

        private void SetGamepadMode(bool active)
        {
	        // Returning when nothing changed keeps listeners from being notified on every key
	        // press.
	        if (active == GamepadModeActive)
	        {
		        return;
	        }
	        
	        GamepadModeActive = active;
	        TriggerModuleChangedEvents();
        }
        
        /// <summary>
        /// Replaces any earlier receiver; passing null stops button forwarding.
        /// </summary>
        public void SetInputReceiver(IGamepadInput gamepadInput)
        {
	        ActiveInputReceiver = gamepadInput;
        }

        public GameObject GetSelectedGameObject()
        {
	        return null;
        }
        
        //Triggered Events
        private void LeftShoulder()
        {
	        // The null-conditional call lets presses arrive safely while no receiver is set.
	        ActiveInputReceiver?.OnLeftShoulder();
        }

        private void RightShoulder()
        {
	        ActiveInputReceiver?.OnRightShoulder();
        }
        
        private void UpButton()
        {
	        ActiveInputReceiver?.OnUpButton();
        }

        private void DownButton()
        {
	        ActiveInputReceiver?.OnDownButton();
        }

        private void AButton()
        {
	        ActiveInputReceiver?.OnAButton();
        }
        
        private void XButton()
        {
	        ActiveInputReceiver?.OnXButton();
        }
    }
}
