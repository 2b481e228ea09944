/*
 * Editor-created asset describing one festival city event. It adds an id, a card set, large and
 * small icons, a countdown and a sound with its own volume scale to the inherited title and text.
 */
using Classes;
using UnityEngine;
using Enums;

namespace ScriptableObjects.CityEvents
{
    [CreateAssetMenu(fileName = "FestivalInfo", menuName = "ScriptableObjects/CityEvents/FestivalInfo", order = 2)]
    public class FestivalInfo : TitleAndText
    {
        public bool customFest;
        public int id;
        public int countdown;
        public CardSet set;
        public Sprite icon;
        public Sprite smallIcon;
        public AudioClip sound;
        [Range(0f, 2f)] public float volumeMultiplier = 1; //Per event volume control
    }
}
