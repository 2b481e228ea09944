/*
 * Makes a selectable UI element always report hover info. It returns one pair from its serialized
 * TitleAndText, with the text first and the title second.
 */
using Interfaces;
using ScriptableObjects;
using UnityEngine.UI;
using static Classes.StringMethods;

namespace UI
{
    public class BasicInfoUI : Selectable, IPointerStringInfo
    {
        [UnityEngine.SerializeField] private TitleAndText text;

        public bool StringInfoDisplayable() {
            return true;
        }
        
        public (string, string)[] PointerInfo() {
            return new (string,string)[] { (text.text.ToString(), text.title.ToString()) };
        }
    }
}
