/*
 * Clickable prop that plays an optional sound and moves its animator through a cycle by toggling
 * two bools. The first click goes from StartState to State1, and each later click alternates
 * between State2 and State1.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Props
{
    public class MainPropDoubleState : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private AudioClip clip;
        private Animator animator;

        void Start()
        {
            animator = GetComponent<Animator>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clip != null)
            {
                Managers.SoundManager.Instance.PlayClip(clip);
            }

            // Only the current state of layer 0 is checked. During a transition, or in any other
            // state, a click changes no parameters.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("StartState"))
            {
                animator.SetBool("isState1", true);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("State1"))
            {
                // Each branch sets one bool and clears the other, so only the wanted transition's
                // condition is true.
                animator.SetBool("isState2", true);
                animator.SetBool("isState1", false);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("State2"))
            {
                animator.SetBool("isState1", true);
                animator.SetBool("isState2", false);
            }
        }
    }
}
