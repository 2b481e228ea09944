/*
 * Keeps a fixed list of selectables navigable only while the panel is open: opening gives each
 * active one automatic navigation, and closing sets all of them to none. When input leaves gamepad
 * mode, the panel closes itself through UIManager. The first live instance becomes the static
 * Instance, and Start registers it with InputManager for input module changes.
 */
using System.Collections.Generic;
using Interfaces;
using Managers;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIPanels
{
    public class PlayerUINavigationPanel : UIPanel, IInputModuleChanged
    {
        [SerializeField] private List<Selectable> _selectables;

        public static PlayerUINavigationPanel Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            // Needs at least one entry in _selectables, since entry 0 becomes the first focus
            // target.
            firstSelectedObject = _selectables[0].gameObject;
        }

        private void Start()
        {
            InputManager.Instance.AddInputModuleChangedEvent(this);
        }

        public override void OnOpen()
        {
            SetNavigationToAllSelectables(Navigation.Mode.Automatic);
        }

        public override void OnClose()
        {
            SetNavigationToAllSelectables(Navigation.Mode.None);
        }

        public void OnInputModuleChanged(bool gamepadModeActive)
        {
            if (gamepadModeActive)
            {
                return;
            }

            UIManager.Instance.ClosePanel(this, false);
        }

        private void SetNavigationToAllSelectables(Navigation.Mode mode)
        {
            foreach (Selectable selectable in _selectables)
            {
                // Inactive objects get None whatever mode is asked for. Navigation is a struct, so
                // the edited copy has to be assigned back.
                Navigation.Mode navigationMode = selectable.gameObject.activeSelf ? mode : Navigation.Mode.None;
                Navigation selectableNav = selectable.navigation;
                selectableNav.mode = navigationMode;
                selectable.navigation = selectableNav;
            }
        }
    }
}
