/*
 * Replaces the hardware cursor with a software one. In mouse mode it follows the mouse each frame;
 * in gamepad mode it sits on the selected object, or hides when nothing is selected.
 */
using Interfaces;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace UI
{
    public class CursorManager : MonoBehaviour, IInputModuleChanged
    {
        [SerializeField] private RectTransform softwareCursor;
        
        private void Awake()
        {
            Cursor.visible = false;
        }

        private void Start()
        {
            InputManager.Instance.AddInputModuleChangedEvent(this);
        }

        private void Update()
        {
            if (!InputManager.GamepadModeActive)
            {
                softwareCursor.position = Mouse.current.position.ReadValue();
                return;
            }

            var selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null)
            {
                softwareCursor.gameObject.SetActive(false);
                return;
            }
            softwareCursor.gameObject.SetActive(true);
            softwareCursor.transform.position = selected.transform.position;
        }

        public void OnInputModuleChanged(bool gamepadModeActive)
        {
            // Only a switch back to mouse needs handling: gamepad mode may have hidden the cursor,
            // and the mouse branch of Update never shows it.
            if (gamepadModeActive) return;
            softwareCursor.gameObject.SetActive(true);
        } 
    }
}
