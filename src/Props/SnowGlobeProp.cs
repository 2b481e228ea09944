using Interfaces;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Props
{
    /// <summary>
    /// Snow globe prop: clicking plays its animation, and the glass state follows electricity.
    /// </summary>
    public class SnowGlobeProp : MonoBehaviour, IPointerClickHandler, IResourcesChangedEvent
    {
        [SerializeField] private AudioClip clip;
        private Animator _animator;
        private Animator _animator2;
        [SerializeField] private GameObject glass;
        [SerializeField] private ParticleSystem snowParticle;
        [SerializeField] private ParticleSystem snowParticle2;

        void Start()
        {
            _animator = GetComponent<Animator>();
            _animator2 = glass.GetComponent<Animator>();
            // Sets the glass state at once, since the listener only reacts to later changes.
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
            // Negative electricity puts the glass in State2; zero or more puts it in State1.
            if (ResourceManager.Instance.Resources.electricity < 0)
            {
                _animator2.SetBool("isState2", true);
                _animator2.SetBool("isState1", false);
            }
            else
            {
                _animator2.SetBool("isState1", true);
                _animator2.SetBool("isState2", false);
            }
        }

        /// <summary>
        /// Emits snow bursts of 275 and 300 particles from the two systems.
        /// </summary>
        void ParticlePlay()
        {
            snowParticle.Emit(275);
            snowParticle2.Emit(300);

        }

        public void OnResourcesChanged(Classes.CityResources resources)
        {
            ElecInteraction();
            
        }
    }
}
