/*
 * Text tooltip that follows the pointer. Both Set paths format an optional bold header and a
 * line-wrapped body into contextField. LineHandler inserts line breaks and marks names in black.
 * Placement works like the card box, but the screen ratio is cached once in Start.
 */
using Classes;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class PointerInfoBox : MonoBehaviour
    {
        [SerializeField] private TMP_Text contextField;
        [SerializeField] private RectTransform box;
        /// <summary>
        /// A rough character budget per line. Length is counted per word, so a line can run one
        /// word past it.
        /// </summary>
        [SerializeField] private int lineCharLimit = 50;
        
        /// <summary>
        /// Stays 1 until Start runs, and later screen height changes are not picked up.
        /// </summary>
        private float screenAgainstBaseRatio = 1;

        
        public void Set(LocalizedText context, LocalizedTitle header)
        {
            // Forwards context first and header second, the same order as the string overload.
            Set(context.ToString(), header.ToString());
        }

        private void Start()
        {
            screenAgainstBaseRatio = Screen.height / 1080f;
        }

        /// <summary>
        /// Clears the text and then appends one block per pair. Icons are handled in both parts,
        /// and an empty header adds no header markup.
        /// </summary>
        public void Set((string context, string header)[] array) 
        {
            contextField.text = string.Empty;
            UpdatePos();
            
            foreach (var (context, header) in array)
            {
                string _header = StringMethods.HandleIcons(header);
                string _context = StringMethods.HandleIcons(context);
                if (_header != string.Empty)
                {
                    _header = $"<size=20><b>{_header}</b></size>\n<size=5>\n</size>";
                }
                
                contextField.text += $"{_header}{LineHandler(_context)}<size=5>\n</size>";
            }
        }
        
        public void Set(string context, string header = "")
        {
            // Unlike the array overload, this path does not run HandleIcons on the header or the
            // context.
            UpdatePos();
            
            if (header != string.Empty)
            {
                header = $"<size=20><b>{header}</b></size>\n<size=5>\n</size>";
            }
            
            contextField.text = $"{header}{LineHandler(context)}<size=5>\n</size>";
        }

        private string LineHandler(string text)
        {
            // Wraps on spaces only. Every word gets a trailing space, including the last.
            string[] words = text.Split(" ");
            string ret = "";

            int lineCounter = 0;
            foreach (string w in words)
            {
                string str = w + " ";
                // A word that contains a newline resets the count before its own length is added.
                if (w.Contains("\n"))
                    lineCounter = 0;
                
                // Breaks only after the limit has been reached. With a limit of 50 and 9-letter
                // words, the count goes 9, 18 … 45, and the sixth word still fits (54), so the
                // seventh word starts a new line.
                if (lineCounter >= lineCharLimit)
                {
                    str = "\n" + w + " ";
                    lineCounter = 0;
                }
                
                lineCounter += w.Length;
                ret += str;
            }

            return StringMethods.HandleNames(ret, Color.black);
        }
        

        private void Update()
        {
            UpdatePos();
        }

        private void UpdatePos()
        {
            Vector2 boxSize = box.sizeDelta;
            Vector2 pointerPos = Input.mousePosition;
            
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

            int left = pointerPos.x >= Screen.width/2f ? -1 : 1;
            int up = pointerPos.y > Screen.height/2f ? -1 : 1;
            
            // Half the box size in canvas units, scaled by the cached height ratio against a 1080
            // base, so an edge of the box meets the pointer.
            box.position = new(
                pointerPos.x + left * boxSize.x / 2f * screenAgainstBaseRatio, 
                pointerPos.y + up * boxSize.y / 2f * screenAgainstBaseRatio);
        }
    }
}
