/*
 * Plays an ambient sound whose on/off state and loudness depend on the city level. It re-applies
 * them on every level-up and rescales by the sound settings on every volume change. Start
 * registers with both managers and applies the current level at once, so the AudioSource cached in
 * Awake must already exist.
 */
using System.Collections.Generic;
using Interfaces;
using Managers;
using UnityEngine;

namespace Environment
{
    [RequireComponent(typeof(AudioSource))]
    public class EnvironmentAudioSource : MonoBehaviour, IVolumeChangedEvent, ILevelUpEvent
    {
        [SerializeField] private List<EnvSound> levels;
        
        private float _multiplier = 1f;
        private AudioSource _source;

        private void Awake()
        {
            _source = GetComponent<AudioSource>();
        }

        private void Start()
        {
            CityLevelManager.Instance.AddLevelUpEventListener(this);
            SoundManager.Instance.AddVolumeChangedListener(this);
            OnLevelUp();
        }
        
        private void OnDestroy()
        {
            SoundManager.Instance.RemoveVolumeChangedListener(this);
        }

        public void OnVolumeChanged()
        {
            // Final volume is the product of the effect volume, the current level's multiplier and
            // the master volume; for example, 0.5 * 2 * 0.8 = 0.8.
            _source.volume = SoundManager.Instance.SfxVolume * _multiplier * SoundManager.Instance.Volume;
        }

        public void OnLevelUp()
        {
            var level = CityLevelManager.Instance.activeLevel;
            // Levels are 1-based and clamped: level 1 and level 0 both use entry 0, and levels
            // past the end of the list reuse the last entry.
            var activeEnvSound = levels[Mathf.Clamp(level - 1, 0, levels.Count - 1)];
            if (!activeEnvSound.active) _source.Stop();
            else _source.Play();
            _multiplier = activeEnvSound.volumeMultiplier;
            _source.volume = SoundManager.Instance.SfxVolume * _multiplier * SoundManager.Instance.Volume;
        }
    }
}
