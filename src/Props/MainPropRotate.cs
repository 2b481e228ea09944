/*
 * Clickable prop that restarts its Prop_Anim animation, plays an optional sound and turns itself 5
 * degrees about its local y axis, so 72 clicks make a full turn.
 */
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Props
{
    public class MainPropRotate : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private AudioClip clip;
        private Animator _animator;
        private Vector3 _currentAngle;

        void Start()
        {
            _animator = GetComponent<Animator>();
            _currentAngle = transform.eulerAngles;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _animator.Play("Prop_Anim");
            if (clip != null)
            {
                SoundManager.Instance.PlayClip(clip);
            }

            transform.Rotate(0, 5, 0);
        }
    }
}
