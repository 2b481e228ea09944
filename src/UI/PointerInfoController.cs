/*
 * Decides each frame what the pointer is over and drives the two tooltip boxes. In gamepad mode it
 * reads the current selection, falling back to InputManager's last selected object. In mouse mode
 * it takes the first UI raycast hit, or the map's hover object when nothing in the UI is hit. From
 * that object it reads IPointerStringInfo and IPointerCardInfo, and it times how long the same
 * info object has stayed under the pointer. In mouse mode, text shows after 0.3 seconds and cards
 * after more than 1.5 seconds, while gamepad mode shows both at once. It listens for input mode
 * changes to hide both boxes.
 */
using CityEventSystem.CityGoals;
using Classes;
using GridSystem;
using Interfaces;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class PointerInfoController : MonoBehaviour, IInputModuleChanged
    {
        [SerializeField] private PointerInfoBox     pointerInfoBox;
        [SerializeField] private PointerCardInfoBox pointerCardInfoBox;
    
        public GraphicRaycaster  graphicRaycaster;
        public EventSystem      eventSystem;

        /// <summary>
        /// The info object from the last frame, compared by reference to tell whether the hover
        /// target changed.
        /// </summary>
        private IPointerInfo _infoObject;
        /// <summary>
        /// Seconds the same info object has stayed under the pointer. It resets to 0 when the
        /// target changes.
        /// </summary>
        private float _counter;

        private void Start()
        {
            // Registered in Start and removed at destroy, so it stays registered while disabled.
            InputManager.Instance.AddInputModuleChangedEvent(this);
        }

        private void OnDestroy()
        {
            // Unregisters the listener added in Start, so the manager holds no reference to a
            // destroyed controller.
            InputManager.Instance.RemoveInputModuleChangedEvent(this);
        }

        private void Update()
        {
            // Both start as null every frame, so a frame with no hit hides both boxes.
            IPointerStringInfo stringInfo = null;
            IPointerCardInfo cardInfo = null;

            if (InputManager.GamepadModeActive)
            {
                //Gamepad mode: Get the object that currently selected
                GameObject selected = eventSystem.currentSelectedGameObject;
                
                // Unity's object check is false for null and for destroyed objects.
                if (selected)
                {
                    if (selected.TryGetComponent(out IPointerStringInfo newStringInfo))
                    {
                        stringInfo = newStringInfo;
                    }
                
                    if (selected.TryGetComponent(out IPointerCardInfo newCardInfo))
                    {
                        cardInfo = newCardInfo;
                    }
                }
                else
                {
                    //Gamepad mode: Get the object that was last selected
                    selected = InputManager.Instance.GetSelectedGameObject();
                    // With no current selection, the last selected object still drives the
                    // tooltip.
                    if (selected)
                    {
                        if (selected.TryGetComponent(out IPointerStringInfo newStringInfo))
                        {
                            stringInfo = newStringInfo;
                        }
                
                        if (selected.TryGetComponent(out IPointerCardInfo newCardInfo))
                        {
                            cardInfo = newCardInfo;
                        }
                    }
                }
            }
            else
            {
                //Mouse mode: Use a raycast to find the hovered object
                PointerEventData pointer = new PointerEventData(eventSystem);
                // A new pointer event at the mouse position is built for every frame's raycast.
                pointer.position = Input.mousePosition;

                System.Collections.Generic.List<RaycastResult> raycastResultsList = new System.Collections.Generic.List<RaycastResult>();
            
                // Raycast into the canvas.
                graphicRaycaster.Raycast(pointer, raycastResultsList);

                // Only the first hit is read. If it carries neither interface, nothing shows, even
                // when a lower hit has one, and the map is not checked.
                if (raycastResultsList.Count > 0)
                {
                    //Mouse mode: UI object found: get the pointer info
                    if (raycastResultsList[0].gameObject.TryGetComponent(out IPointerStringInfo newStringInfo))
                    {
                        stringInfo = newStringInfo;
                    }
                
                    if (raycastResultsList[0].gameObject.TryGetComponent(out IPointerCardInfo newCardInfo))
                    {
                        cardInfo = newCardInfo;
                    }                
                }
                else
                {
                    //Mouse mode: no UI object found, maybe it's a city object
                    GameObject cityObj = MapManager.Instance.HoverObject;
                    // The map hover object is used only when the UI raycast hit nothing at all.
                    if (cityObj)
                    {
                        if (cityObj.TryGetComponent(out IPointerStringInfo newStringInfo))
                        {
                            stringInfo = newStringInfo;
                        }

                        if (cityObj.TryGetComponent(out IPointerCardInfo newCardInfo))
                        {
                            cardInfo = newCardInfo;
                        }                
                    }
                }
            }

            //use the pointer info
            if (stringInfo == null && cardInfo == null)
            {
                // Hides both boxes and skips the timer update when there is nothing to show.
                pointerInfoBox.gameObject.SetActive(false);
                pointerCardInfoBox.gameObject.SetActive(false);
                return;
            }

            // When an object gives both kinds of info, the string info is the one used to time the
            // hover.
            IPointerInfo info =
                stringInfo == null ? cardInfo : stringInfo;

            if (info == _infoObject)
                _counter += Time.deltaTime;
            else
            {
                _counter = 0;
                _infoObject = info;
            }

            // In mouse mode nothing changes until 0.3 seconds of steady hover, about 18 frames at
            // 60 fps.
            if (!InputManager.GamepadModeActive && _counter < 0.3f)
                return;
            
            if (stringInfo != null && stringInfo.StringInfoDisplayable())
            {
                pointerInfoBox.Set(stringInfo.PointerInfo());
                pointerInfoBox.gameObject.SetActive(true);
            }
            else
            {
                pointerInfoBox.gameObject.SetActive(false);
            }

            // In mouse mode, a 1-second hover shows only the text box, and a 2-second hover shows
            // both.
            if (cardInfo != null && cardInfo.CardInfoDisplayable()
                                 && (InputManager.GamepadModeActive || _counter > 1.5f))
            {
                // The ids shown are taken from the text that the card info returns.
                pointerCardInfoBox.Set(
                    StringMethods.FindCardsInText(cardInfo.PointerCardInfo()));
                
                pointerCardInfoBox.gameObject.SetActive(true);
            }
            else
            {
                pointerCardInfoBox.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides both boxes when the input mode changes. The next Update may show them again under
        /// the new mode's rules.
        /// </summary>
        public void OnInputModuleChanged(bool gamepadModeActive)
        {
            pointerCardInfoBox.gameObject.SetActive(false);
            pointerInfoBox.gameObject.SetActive(false);
        }
    }
}
