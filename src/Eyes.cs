/*
 * At a random delay between 1 and 2.5 seconds, redrawn each time, turns the object off and on
 * again, which restarts its Animator from the default state.
 */
using UnityEngine;

public class Eyes : MonoBehaviour
{
    private Animator animator;
    private float nextTime;

    // Use this for initialization
    void Start ()
    {
        animator = GetComponent<Animator>();
        nextTime = Time.time + Utils.RandomRange(1f, 2.5f);
    }
	
    void Update ()
    {
        if (nextTime < Time.time)
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);
			nextTime = Time.time + Utils.RandomRange(1f, 2.5f);
        }
	}

    private bool AnimatorIsPlaying()
    {
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
    }
}
