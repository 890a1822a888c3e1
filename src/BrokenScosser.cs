/*
 * Sits under a parent object and drops three footprint prefabs scattered around the parent every
 * half second while the game runs, destroying itself once past the screen minimum.
 */
using UnityEngine;

public class BrokenScosser : MonoBehaviour
{

    private float lastTime = 0;
    private float startTime;
    private float TimeBetweenFootprint = 0.5f;

    void Start()
    {

        startTime = Time.time;

    }

    void FixedUpdate()
    {
        // Destroy takes effect at the end of the frame, so the rest of this step still runs once.
        if (transform.position.z < GameConstants.Game.UnityScreenMin)
        {
            Destroy(gameObject);
        }
        if (GameConstants.isGameOver)
        {
            return;
        }

        if (lastTime + TimeBetweenFootprint < Time.time)
        {
            lastTime = Time.time;

            // i runs 0, 1, 2, so three prints per burst.
            for (int i = 0; i <= 2; i++)
            {
                GameObject footprint = Instantiate(Resources.Load("Prefabs/Blood/Footprint/Footprint")) as GameObject;
                footprint.name = "BrokenScosser";
                // The z spread grows with time since Start. Two seconds in, the offset is drawn
                // from -0.3 to 2.3, so prints can land up to 2.3 below the parent's z.
                footprint.transform.position = new Vector3(gameObject.transform.parent.position.x - Utils.RandomRange(-0.2f, 0.2f),
                    gameObject.transform.parent.position.y, gameObject.transform.parent.position.z - Utils.RandomRange(-0.3f, 0.3f + (Time.time - startTime)));
                footprint.transform.eulerAngles = gameObject.transform.parent.eulerAngles;
            }

        }
    }
}
