/*
 * Card preview that follows the pointer. Set takes card ids and, for each of the building, action
 * and road slot arrays, shows slot i only if ids[i] resolves to a card of that slot's type. The
 * box is then placed next to the pointer. Update places it again every frame, following the mouse
 * or, in gamepad mode, the selected object.
 */
using CardSystem;
using Managers;
using ScriptableObjects.CardInfos;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class PointerCardInfoBox : MonoBehaviour
    {
        /// <summary>
        /// All three arrays use the position in ids as their slot index. A building id at index 2
        /// fills buildings[2], while actions[2] and roads[2] are hidden.
        /// </summary>
        [SerializeField] private UICard[] buildings;
        [SerializeField] private UICard[] actions;
        [SerializeField] private UICard[] roads;

        [SerializeField] private RectTransform box;

        public void Set(int[] ids)
        {
            for (int i = 0; i < buildings.Length; i++)
            {
                // Slots past the end of ids are hidden, so an empty ids array hides every slot.
                if (i >= ids.Length)
                {
                    buildings[i].gameObject.SetActive(false);
                    continue;
                }
                
                CardInfo info = DeckManager.Instance.FindCardInfo(ids[i]);
                // A null lookup result also fails this type test, so that slot is hidden.
                if (info is not BuildingCardInfo)
                {
                    buildings[i].gameObject.SetActive(false);
                    continue;
                }
                
                buildings[i].Set(info);
                buildings[i].gameObject.SetActive(true);
            }
            
            for (int i = 0; i < actions.Length; i++)
            {
                if (i >= ids.Length)
                {
                    actions[i].gameObject.SetActive(false);
                    continue;
                }
                
                CardInfo info = DeckManager.Instance.FindCardInfo(ids[i]);
                if (info is not ActionCardInfo)
                {
                    actions[i].gameObject.SetActive(false);
                    continue;
                }
                
                actions[i].Set(info);
                actions[i].gameObject.SetActive(true);
            }
            
            for (int i = 0; i < roads.Length; i++)
            {
                if (i >= ids.Length)
                {
                    roads[i].gameObject.SetActive(false);
                    continue;
                }
                
                CardInfo info = DeckManager.Instance.FindCardInfo(ids[i]);
                if (info is not RoadCardInfo)
                {
                    roads[i].gameObject.SetActive(false);
                    continue;
                }
                
                roads[i].Set(info);
                roads[i].gameObject.SetActive(true);
            }

            // Places the box right away instead of waiting for the next Update.
            UpdatePos();
        }

        private void Update()
        {
            UpdatePos();
        }

        private void UpdatePos()
        {
            Vector2 boxSize = box.sizeDelta;
            Vector2 pointerPos = Input.mousePosition;
            
            // In gamepad mode the box anchors to the selected object. With nothing selected, it
            // anchors at the top centre, lowered by the box height.
            if (InputManager.GamepadModeActive)
            {
                GameObject selected = EventSystem.current.currentSelectedGameObject;
                if (selected == null)
                {
                    pointerPos = new Vector2(Screen.width/2f, Screen.height - boxSize.y);
                }
                else
                {
                    pointerPos = selected.transform.position;
                }
            }

            // The box goes to the side away from the screen edge. On a 1920x1080 screen with the
            // pointer at (1500,900) and a 400x200 box, left and up are -1, so the centre is at
            // (1300,800).
            int left = pointerPos.x >= Screen.width/2f ? -1 : 1;
            int up = pointerPos.y > Screen.height/2f ? -1 : 1;
            
            // Offsets by half the box size because the position is the box's centre, so an edge
            // touches the pointer; the size is in canvas units, scaled to the screen height
            // against a 1080 base.
            float ratio = Screen.height / 1080f;
            box.position = new(pointerPos.x + left * boxSize.x / 2f * ratio, pointerPos.y + up * boxSize.y / 2f * ratio);
        }
    }
}
