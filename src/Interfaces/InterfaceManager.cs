/*
 * Abstract scene component base that leaves panel opening, closing and escape or pause key
 * handling to subclasses, while sharing a serialized gamepad button list and a public active flag.
 */
using System.Collections.Generic;
using UI.UIParticles;
using UI.UIPanels;
using UnityEngine;

namespace Interfaces
{
    public abstract class InterfaceManager : MonoBehaviour
    {
        [SerializeField]
        protected List<UIGamepadButton> uiGamepadButtons;
        
        public bool isActive;
        
        public abstract void OpenPanel(UIPanel panel);

        public abstract void ClosePanel(UIPanel panel, bool pageTransition = false);

        public abstract void OnEscapeKey();
        public abstract void OnPauseKey();
    }
}
