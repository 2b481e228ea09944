/*
 * Plays a building part's fold-in animation and an optional randomly pitched sound after a delay,
 * then turns the animator off. Awake schedules the delayed step from the sum of the two delay
 * fields. Start fills in the animator from this object when none is assigned. Four seconds after
 * playing, the animator is disabled unless dontCloseMyAnimator is set.
 */
using Managers;
using UnityEngine;

namespace AnimScripts
{
    public class BuildingPartDelay : MonoBehaviour
    {

        [SerializeField]
        private bool isBuilding;
        [SerializeField]
        private float minPitch = 0.7f;

        [SerializeField]
        private float maxPitch = 3f;

        [SerializeField, Range(0, 2)]
        private float volumeMultiplier = 1f;

        private const string AnimationStateName = "Folding-In";

        [SerializeField]
        private bool dontCloseMyAnimator;

        [SerializeField]
        private AudioClip clip;

        [SerializeField]
        private Animator partAnimator;
        public float AnimationDelay;
        public float AdditionalDelay;
        public GameObject dustparticle;

        private void Start()
        {
            // Without an animator set in the inspector, the one on this object is used.
            if (partAnimator == null)
                partAnimator = GetComponent<Animator>();
        }

        private void Awake()
        {

            // The delay is read once in Awake, so changing AnimationDelay or AdditionalDelay after
            // that does not move the animation.
            Invoke(nameof(PartAnim),AnimationDelay+AdditionalDelay);
        }

        private void PartAnim()
        {
            if (partAnimator == null) return;

            // With isBuilding set, the animation is skipped, but the sound and the animator
            // shutdown still happen.
            if (partAnimator.isActiveAndEnabled && !isBuilding) partAnimator.Play(AnimationStateName);

            // The pitch is drawn between minPitch and maxPitch, which is 0.7 to 3 with the
            // defaults.
            if (clip != null)
                SoundManager.Instance.PlayClipWithPitch(clip, Random.Range(minPitch, maxPitch), volumeMultiplier);

            if (!dontCloseMyAnimator)
                Invoke(nameof(CloseAnimator), 4);
        }

        private void CloseAnimator()
        {
            partAnimator.enabled = false;
        }

        private void ParticlePlay()
        {
            if(dustparticle == null) return;
            dustparticle.SetActive(true);
        }
    }
}
