/*
 * Clickable snow globe prop whose glass animator mirrors the city's electricity. It reads the
 * value at start and again on every resource change, switching to State2 while electricity is
 * negative and to State1 otherwise. Clicking plays an optional sound and the body's Prop_Anim
 * animation.
 */
using Interfaces;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Props
{
    public class SnowGlobeProp : MonoBehaviour, IPointerClickHandler, IResourcesChangedEvent
    {
        [SerializeField] private AudioClip clip;
        private Animator _animator;
        private Animator _glassAnimator;
        [SerializeField] private GameObject glass;
        [SerializeField] private ParticleSystem snowParticle;
        [SerializeField] private ParticleSystem snowParticle2;

        void Start()
        {
            _animator = GetComponent<Animator>();
            _glassAnimator = glass.GetComponent<Animator>();
            // Called before registering, so the glass shows the right state even before any
            // resource change happens.
            ElecInteraction();
            ResourceManager.Instance.AddResourceChangedListener(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clip != null)
            {
                SoundManager.Instance.PlayClip(clip);
            }

            _animator.Play("Prop_Anim");
        }

        void ElecInteraction()
        {
            // Zero counts as not negative, so it shows State1. Each branch clears the other bool,
            // so exactly one bool is true after each call.
            if (ResourceManager.Instance.Resources.electricity < 0)
            {
                _glassAnimator.SetBool("isState2", true);
                _glassAnimator.SetBool("isState1", false);
            }
            else
            {
                _glassAnimator.SetBool("isState1", true);
                _glassAnimator.SetBool("isState2", false);
            }
        }

        void ParticlePlay()
        {
            // Emit spawns the given particle counts at once, regardless of the systems' emission
            // rate.
            snowParticle.Emit(275);
            snowParticle2.Emit(300);

        }

        public void OnResourcesChanged(Classes.CityResources resources)
        {
            // The resources passed in are ignored; the value is read again from ResourceManager.
            ElecInteraction();
            
        }
    }
}
