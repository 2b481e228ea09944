/*
 * Base for panels: subclasses supply OnOpen and OnClose and may override OnUpdate. By default the
 * back key is passed to the active interface manager's OnEscapeKey.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIPanels
{
    public abstract class UIPanel : MonoBehaviour
    {
        public GameObject firstSelectedObject;
        public bool dontHidePlayerUI = false;
        public bool instantOpen = false;
        public UIPanel basePanel = null;
        public bool bgActive = true;
        public GameObject panel;
        public abstract void OnOpen();
        public abstract void OnClose();

        public virtual void OnUpdate()
        {
        }

        public virtual void OnBackKey()
        {
            System.GameManager.Instance.activeInterfaceManager.OnEscapeKey();
        }
    }
}
