/*
 * Editor-created asset that holds one disaster city event's settings. It adds identification, a
 * card set, art, a countdown and a sound to the inherited localized title and text, and it
 * computes nothing.
 */
using UnityEngine;
using Enums;

namespace ScriptableObjects.CityEvents
{
    [CreateAssetMenu(fileName = "DisasterInfo", menuName = "ScriptableObjects/CityEvents/DisasterInfo", order = 1)]
    public class DisasterInfo : TitleAndText
    {
        public bool customDisaster;
        public CardSet set;
        public int id;
        public int minGainLevel;
        public Sprite icon;
        public int countdown;
        public AudioClip sound;
        [Range(0f, 2f)] public float volumeMultiplier = 1; //Per event volume control
    }
}
