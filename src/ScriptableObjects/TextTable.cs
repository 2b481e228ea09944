/*
 * Asset holding an array of IdText entries, created from the Text section of the asset menu.
 */
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "TitleAndText", menuName = "ScriptableObjects/Text/TextTable", order = 0)]
    public class TextTable : ScriptableObject
    {
        public IdText[] texts;
    }
}
