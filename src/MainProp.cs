/*
 * Plays an optional sound clip and restarts the Prop_Anim animation whenever the object is clicked
 * through the event system.
 */
using UnityEngine;
using Managers;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;



public class MainProp : MonoBehaviour, IPointerClickHandler
{

    [SerializeField] AudioClip clip;
    Animator animator;
    void Start()
    {
        // Needs an Animator on the same object, since each click uses this cached reference.
        animator = GetComponent<Animator>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(clip != null)
        {
            SoundManager.Instance.PlayClip(clip);

        }
        animator.Play("Prop_Anim");
        
    }
}
