/*
 * Shows the keyboard or gamepad controls layout to match the active input mode, switching whenever
 * InputManager reports a change.
 */
using DG.Tweening;
using Interfaces;
using Managers;
using UnityEngine;

namespace UI.UIPanels {
    public class ControlsPanel : UIPanel, IInputModuleChanged {
        [SerializeField]
        private GameObject _keyboard;
        [SerializeField]
        private GameObject _gamepad;

        private void Start() {
            InputManager.Instance.AddInputModuleChangedEvent(this);
            // Applies the current mode at once, so the right layout shows before any change is
            // reported.
            OnInputModuleChanged(InputManager.GamepadModeActive);
        }

        public override void OnOpen() {
        }

        public override void OnClose() {
        }

        public void OnInputModuleChanged(bool gamepadModeActive) {
            _keyboard.SetActive(!gamepadModeActive);
            _gamepad.SetActive(gamepadModeActive);
        }

    }
}
