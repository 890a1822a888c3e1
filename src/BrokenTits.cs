/*
 * Reacts to named frames of a sprite animation to switch off particle systems, stop the blood
 * trail and drop one AlienBlood item. Until then it spawns a row of footprint prefabs under the
 * parent at a short interval, and it destroys itself past the screen minimum.
 */
using UnityEngine;

public class BrokenTits : MonoBehaviour
{

    public Animator animator;
    public SpriteRenderer sr;

    public ParticleSystem particle1;
    public ParticleSystem particle2;
    public ParticleSystem particle3;
    public ParticleSystem particle4;

    private float lastTime = 0;
    private float startTime;
    private float TimeBetweenFootprint = 0.06f;

    private bool StopBlood;
    private bool isAlienBloodDropped;

    void Start()
    {
        // Plays the animation 30% faster than authored.
        animator.speed = 1.3f;
        startTime = Time.time;
    }

    void FixedUpdate()
    {

        if (transform.position.z < GameConstants.Game.UnityScreenMin)
        {
            Destroy(gameObject);
        }

        // Frames are identified by sprite name below. With no sprite there is nothing to match, so
        // everything after this, footprints included, is skipped.
        if (sr.sprite == null)
        {
            return;
        }

        if (sr.sprite.name.Equals("BrockenTits_11") || GameConstants.isGameOver)
        {
            particle1.gameObject.SetActive(false);
            particle2.gameObject.SetActive(false);
            particle3.gameObject.SetActive(false);
            particle4.gameObject.SetActive(false);
        }

        // StopBlood is never reset, so once this frame shows the trail stays off.
        if (sr.sprite.name.Equals("BrockenTits_22"))
        {
            StopBlood = true;
        }

        // The flag makes the drop one-shot even if this frame lasts several fixed steps. The item
        // is parented three levels up.
        if (sr.sprite.name.Equals("BrockenTits_19") && !isAlienBloodDropped)
        {
            isAlienBloodDropped = true;
            GameObject itemObj = Instantiate(Resources.Load("Prefabs/Items/AlienBlood"), gameObject.transform.parent.parent.parent) as GameObject;
            itemObj.name = "AlienBlood";
            JsonClasses.ItemParams itemParams = new JsonClasses.ItemParams();
            itemParams.ID = "AlienBlood";
            itemObj.GetComponent<FentaVo.Item>().Initialize(itemParams);
        }

        if (GameConstants.isGameOver || StopBlood)
        {
            return;
        }

        if (lastTime + TimeBetweenFootprint < Time.time)
        {
            lastTime = Time.time;

            // i takes 0, 3, 6, 9, giving four prints at x offsets -0.5, -0.2, 0.1 and 0.4 from the
            // parent.
            for(int i = 0; i <= 10; i+=3)
            {
                GameObject footprint = Instantiate(Resources.Load("Prefabs/Blood/Footprint/Footprint")) as GameObject;
                footprint.name = "BrokenTiis";
                // The z offset is drawn from 0.3 up to 0.3 plus elapsed time, so the trail
                // lengthens below the parent's z.
                footprint.transform.position = new Vector3(gameObject.transform.parent.position.x - 0.5f + (i / 10.0f), 
                    gameObject.transform.parent.position.y, gameObject.transform.parent.position.z - Utils.RandomRange(0.3f, 0.3f + (Time.time - startTime)));
                footprint.transform.eulerAngles = gameObject.transform.parent.eulerAngles;
            }
        }
    }
}
