/*
 * Steps a clicked prop through the animator states StartState, State1, State2 and State3, one
 * state per click, playing an optional scaled sound and spawning a particle at the mouse position
 * on each click. Update counts down counttime seconds while in State3, then sets bools that send
 * the animator back to StartState, where the countdown is refilled.
 */
using DG.Tweening;
using GridSystem;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;

public class MainPropLinearProgress : MonoBehaviour, IPointerClickHandler
{

    [SerializeField][Range(0,2)] float volumeMultiplier = 1;
    [SerializeField] AudioClip clip;
    Animator animator;
    Collider boxcollider;
    public GameObject particle; 
    
    public GameObject particleSpawnPoint;

    private float counter;
    public float counttime;

    void Start()
    {
        animator = GetComponent<Animator>();
        boxcollider = GetComponent<Collider>();
        counter = counttime;


    }

    void Update()
    {
        CookieReset();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clip != null)
        {
            SoundManager.Instance.PlayClip(clip, volumeMultiplier);

        }


        // A click while in State3 changes no bool, so it only plays sound and spawns a particle.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("StartState"))
        {
            animator.SetBool("isState1", true);
        }

        else if(animator.GetCurrentAnimatorStateInfo(0).IsName("State1"))
        {
            animator.SetBool("isState2", true);
            animator.SetBool("isState1", false);
            animator.SetBool("isStartState", false);
        }

        else if (animator.GetCurrentAnimatorStateInfo(0).IsName("State2"))
        {
            animator.SetBool("isState3", true);
            animator.SetBool("isState2", false);
        }

        


        Instantiate(particle, MapManager.Instance.MousePos, Quaternion.identity);
        
    }

    void CookieReset()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("State3"))
        {
            counter -= Time.deltaTime;
            // With counttime 2, the return bools are set after about two seconds of frames in
            // State3.
            if (counter < 0)
            {
                counter = 0f;
                animator.SetBool("isStartState", true);
                animator.SetBool("isState3", false);
            }
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("StartState"))
        {
            // Refills the countdown so each visit to State3 waits the full counttime.
            counter = counttime; 
        }
    }

    void SpawnParticle()
    {
        Instantiate(particle, particleSpawnPoint.transform.position, Quaternion.identity);
    }


    
}
