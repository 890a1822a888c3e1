/*
 * Flies a coin effect toward the object tagged MoneyFinishEffect at 1000 units per second, then
 * destroys it on arrival. Its Animator runs at triple speed, and its sound is stopped when SFX are
 * off.
 */
using UnityEngine;

public class CoinEffect : MonoBehaviour
{
    private Animator animator;
    private GameObject finish;

	private const float speed = 1000;

	// Use this for initialization
	void Start ()
    {
        finish = GameObject.FindGameObjectWithTag("MoneyFinishEffect");
        animator = GetComponent<Animator>();
        animator.speed = 3;

        if (!GameConstants.Settings.isSfxOn)
        {
            var audioSourse = GetComponent<AudioSource>();
            if (audioSourse != null)
            {
                audioSourse.Stop();
            }
        }
    }

    void MoveToFinish()
    {
        var step = speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, finish.transform.position, step);
        // Arrival compares x and y truncated toward zero and ignores z, so 12.9 against 12.1
        // already counts as arrived.
        if ((int)transform.position.x == (int)finish.transform.position.x)
        {
            if ((int)transform.position.y == (int)finish.transform.position.y)
            {
                Destroy(gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        MoveToFinish();	
	}
}
