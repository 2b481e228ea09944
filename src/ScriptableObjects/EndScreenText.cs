/*
 * Asset for one end-screen entry, pairing the inherited title and text with art, a card set, an
 * audio clip and a duration.
 */
using Classes;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "EndScreenText", menuName = "ScriptableObjects/Text/EndScreenText", order = 2)]
    public class EndScreenText : TitleAndText
    {
        public Sprite art;
        public Enums.CardSet set;
        public AudioClip clip;
        public float duration;
    }
}
