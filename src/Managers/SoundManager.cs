/*
 * Plays sound effects and loops background music, scaling every level by a master volume times an
 * effects or music volume. Card events and PlayClip send clips through the shared effects source,
 * while PlayClipWithPitch borrows a source from a pool and hands it back after the clip ends.
 * Music plays from a reordered copy of the configured clips, and after each track a coroutine
 * waits out a transition pause before advancing. Volume setters clamp the value, save it to
 * PlayerPrefs and push it onto both sources; only an effects volume change notifies registered
 * listeners.
 */
using System.Collections;
using System.Collections.Generic;
using CardSystem.Cards;
using Classes;
using Interfaces;
using UnityEngine;
using UnityEngine.Serialization;

namespace Managers
{
    public class SoundManager : MonoBehaviour, ICardDiscardEvent, ICardDestroyEvent, ICardPlayEvent, IGainCardEvent
    {
        /// <summary>
        /// Template handed to the Pool in Awake for the sources that PlayClipWithPitch uses.
        /// </summary>
        [SerializeField] private AudioSource sourceSample;
        private Pool<AudioSource> _audioSources;
        [SerializeField] private AudioSource sfxSource;
        /// <summary>
        /// The AudioSource on this GameObject, used only for background music; effects go through
        /// sfxSource or pooled sources.
        /// </summary>
        private AudioSource _audioSource;
        public AudioClip errorSound;
        public AudioClip buttonClick;
        public AudioClip buttonInspect;
        public AudioClip shredder;
        [SerializeField] private AudioClip playCard;
        [SerializeField] private AudioClip discardCard;
        [SerializeField] private AudioClip destroyCard;
        [SerializeField] private AudioClip drawCard;
        [Range(0,2)][SerializeField]private float cardsVolumeMultiplier = 1;
        /// <summary>
        /// Incremented before each pick, so it only grows and is reduced modulo the queue length
        /// when a track is chosen.
        /// </summary>
        private int _musicIterator;
        [SerializeField] private float musicTransitionTime;
        [SerializeField] private AudioClip[] backgroundMusics;
        private List<AudioClip> _backgroundMusicQueue;

        public static SoundManager Instance { get; private set; }

        /// <summary>
        /// These defaults hold only from Awake until Start replaces them with the saved PlayerPrefs
        /// values.
        /// </summary>
        public float Volume { get; private set; } = 0.1f;
        public float SfxVolume { get; private set; } = 0.1f;
        public float MusicVolume { get; private set; } = 0.1f;

        private Coroutine _bgMusicController;
        private readonly List<IVolumeChangedEvent> _volumeChangedEvents = new List<IVolumeChangedEvent>();

        public void AddVolumeChangedListener(IVolumeChangedEvent volumeChangedEvent)
        {
            _volumeChangedEvents.Add(volumeChangedEvent);
        }

        public void RemoveVolumeChangedListener(IVolumeChangedEvent volumeChangedEvent)
        {
            _volumeChangedEvents.Remove(volumeChangedEvent);
        }

        private void VolumeChangedEvents()
        {
            // Notifies a copy of the list, so a handler that adds or removes a listener during its
            // callback doesn't break the enumeration.
            foreach (var volumeHandler in new List<IVolumeChangedEvent>(_volumeChangedEvents))
            {
                volumeHandler.OnVolumeChanged();
            }
        }

        private void Awake()
        {
            // Only the first instance becomes Instance, but every instance still builds its pool
            // and starts its own music.
            if(Instance == null)
            {
                Instance = this;
            }

            _audioSources = new Pool<AudioSource>(new []{ sourceSample}, transform, 5);
            _audioSource = GetComponent<AudioSource>();
            // Copying the serialized array into a list means the reordering below leaves
            // backgroundMusics itself unchanged.
            _backgroundMusicQueue = new List<AudioClip>(backgroundMusics);
            _backgroundMusicQueue.Shuffle();
            // The music source plays at the default volume until Start applies the saved levels.
            _audioSource.volume = Volume;
            PlayNextBackgroundMusic();
        }

        private void Start()
        {
            // PlayerPrefs.GetFloat returns 0 for a missing key, so any level with no saved key
            // starts at 0.
            SetVolume(PlayerPrefs.GetFloat("volume"));
            SetMusicVolume(PlayerPrefs.GetFloat("music"));
            SetSfxVolume(PlayerPrefs.GetFloat("sfx"));
        }

        public void SetVolume(float value)
        {
            Volume = Mathf.Clamp(value, 0, 1);
            // The raw value is saved, not the clamped one: 1.5 saves 1.5 while Volume becomes 1,
            // and it is clamped again on the next load.
            PlayerPrefs.SetFloat("volume",value);
            UpdateSourceVolume();
        }

        public void SetSfxVolume(float value)
        {
            SfxVolume = Mathf.Clamp(value, 0, 1);
            PlayerPrefs.SetFloat("sfx",value);
            UpdateSourceVolume();
            // Only the effects setter raises VolumeChangedEvents; master and music changes don't
            // notify listeners.
            VolumeChangedEvents();
        }

        public void SetMusicVolume(float value)
        {
            MusicVolume = Mathf.Clamp(value, 0, 1);
            PlayerPrefs.SetFloat("music",value);
            UpdateSourceVolume();
        }

        private void UpdateSourceVolume()
        {
            // For example, Volume 0.5 and SfxVolume 0.4 give the effects source 0.2, and with
            // MusicVolume 0.8 the music source gets 0.4.
            sfxSource.volume = SfxVolume * Volume;
            _audioSource.volume = Volume * MusicVolume;
        }

        /// <summary>
        /// Calls need a second argument to reach this overload; a single-clip call such as
        /// PlayClip(clip) resolves to the private music overload, because C# prefers the candidate
        /// that needs no default parameters.
        /// </summary>
        public void PlayClip(AudioClip clip, float volumeMultiplier = 1f)
        {
            sfxSource.PlayOneShot(clip, Volume * SfxVolume * volumeMultiplier);
        }

        public void PlayClipWithPitch(AudioClip clip, float pitch, float volumeMultiplier = 1f)
        {
            var source = _audioSources.Get();
            source.gameObject.SetActive(true);
            source.volume = Volume * SfxVolume * volumeMultiplier;
            source.pitch = pitch;
            // The volume is already on source.volume, so the one-shot plays at full scale.
            source.PlayOneShot(clip, 1f);
            // Returns the source to the pool 0.1 s after the clip ends; a pitch below 1 plays the
            // clip for longer.
            StartCoroutine(SetPool(source, clip.length / pitch + 0.1f));
        }

        private IEnumerator SetPool(AudioSource source, float time)
        {
            yield return new WaitForSeconds(time);
            _audioSources.Set(source);
        }

        /// <summary>
        /// By C# overload rules this reaches the private PlayClip(AudioClip), so the clip replaces
        /// the current background track rather than playing as an effect.
        /// </summary>
        public void PlaySpecifiedClip(AudioClip clip)
        {
            PlayClip(clip);
        }
        private void PlayNextBackgroundMusic()
        {
            // Incremented before indexing, so with three clips the first track is index 1, then 2,
            // 0, 1, and so on; an empty queue makes the modulo divide by zero.
            _musicIterator++;
            PlayClip(_backgroundMusicQueue[_musicIterator % _backgroundMusicQueue.Count]);
        }
        private void PlayClip(AudioClip clip)
        {
            // Stops the pending controller from the previous track, so a manual switch doesn't
            // leave an older coroutine that would advance the queue a second time.
            if (_bgMusicController != null)
            {
                StopCoroutine(_bgMusicController);
            }

            _audioSource.clip = clip;
            _audioSource.Play();
            _bgMusicController = StartCoroutine(BackgroundMusicController());
        }
        private IEnumerator BackgroundMusicController()
        {
            // Starts right after Play, so isPlaying is already true; the coroutine then waits for
            // the track to end, pauses musicTransitionTime seconds and starts the next one.
            yield return new WaitWhile(() => _audioSource.isPlaying);
            yield return new WaitForSeconds(musicTransitionTime);
            PlayNextBackgroundMusic();
        }

        public void OnCardDiscard(Card card)
        {
            // The card handlers all use the two-argument effects overload and scale by
            // cardsVolumeMultiplier, which the inspector limits to 0–2.
            PlayClip(discardCard, cardsVolumeMultiplier);
        }

        public void OnCardDestroy(Card card)
        {
            PlayClip(destroyCard, cardsVolumeMultiplier);
        }

        public void OnCardPlay(Card card)
        {
            PlayClip(playCard, cardsVolumeMultiplier);
        }

        public void OnGainCard(Card card)
        {
            PlayClip(drawCard, cardsVolumeMultiplier);
        }

        public void ChangeMusic()
        {
            // Skips straight to the next queued track and cancels any transition still pending for
            // the current one.
            PlayNextBackgroundMusic();
        }
    }
}
