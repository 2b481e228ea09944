/*
 * Keeps the sibling AudioSource's volume at the effects volume times the master volume times this
 * component's multiplier. The volume is recomputed whenever SoundManager reports a change.
 */
using Interfaces;
using Managers;
using UnityEngine;

namespace AnimScripts
{
    [RequireComponent(typeof(AudioSource))]
    public class VolumeListener : MonoBehaviour, IVolumeChangedEvent
    {
        [Range(0, 2f)]
        public float volumeMultiplier = 1f;
        private AudioSource _source;

        private void Awake()
        {
            _source = GetComponent<AudioSource>();
        }

        private void Start()
        {
            SoundManager.Instance.AddVolumeChangedListener(this);
            // Also applies the volume once, one second after Start, without waiting for a change.
            Invoke(nameof(OnVolumeChanged) , 1f);
        }

        public void OnVolumeChanged()
        {
            // For example, effects 0.5, master 0.8 and multiplier 1.5 give a volume of 0.6.
            _source.volume = SoundManager.Instance.SfxVolume * volumeMultiplier * SoundManager.Instance.Volume;
        }
    }
}
