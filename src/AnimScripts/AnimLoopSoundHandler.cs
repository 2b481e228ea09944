/*
 * Builds a fully 3D audio source for one clip in Awake and plays it on each PlayClip call. It also
 * adds a VolumeListener that ties the source's volume to the game's sound settings.
 */
using UnityEngine;

namespace AnimScripts
{
    public class AnimLoopSoundHandler : MonoBehaviour
    {
        [SerializeField, Range(0, 2)] private float volumeMultiplier = 1f;

        [SerializeField]
        private AudioClip clip;
        private AudioSource _source;

        private void Awake()
        {
            _source = gameObject.AddComponent<AudioSource>();
            _source.clip = clip;
            // The source uses linear falloff out to 500 units, is fully 3D and has no Doppler
            // pitch shift.
            _source.rolloffMode = AudioRolloffMode.Linear;
            _source.dopplerLevel = 0f;
            _source.maxDistance = 500f;
            _source.spatialBlend = 1f;
            gameObject.AddComponent<VolumeListener>().volumeMultiplier = volumeMultiplier;
        }

        public void PlayClip()
        {
            // Covers calls that arrive before Awake has added the source; such a call does
            // nothing.
            if (_source == null) return;
            _source.Play();
        }
    }
}
