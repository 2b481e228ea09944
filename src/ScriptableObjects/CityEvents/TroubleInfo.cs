/*
 * Inspector asset for a trouble event. It adds an id, a sound and a volume multiplier that the
 * inspector slider keeps between 0 and 2.
 */
using UnityEngine;

namespace ScriptableObjects.CityEvents
{
    [CreateAssetMenu(fileName = "TroubleInfo", menuName = "ScriptableObjects/CityEvents/TroubleInfo", order = 2)]
    public class TroubleInfo : TitleAndText
    {
        public int id;
        public AudioClip sound;
        [Range(0, 2)] public float volumeMultiplier = 1f;
    }
}
