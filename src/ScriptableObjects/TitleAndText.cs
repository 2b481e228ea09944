/*
 * Base asset holding a localized title and text. Several info assets in this namespace extend it
 * with their own fields.
 */
using Classes;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "TitleAndText", menuName = "ScriptableObjects/Text/TitleAndText", order = 1)]
    public class TitleAndText : ScriptableObject
    {
        public LocalizedTitle title;
        public LocalizedText text;
    }
}
