/*
 * Spawns a footprint prefab at the given transform's position and rotation every quarter second
 * while the game is running.
 */
using UnityEngine;

public class BloodFootprintManager : MonoBehaviour
{

    public Transform position;

    private float lastTime = 0;
    private float TimeBetweenFootprint = 0.25f;

    void Update()
    {
        if (GameConstants.isGameOver)
        {
            return;
        }

        // The check is strictly greater and lastTime starts at 0, so the first footprint appears
        // once Time.time passes 0.25.
        if (lastTime + TimeBetweenFootprint < Time.time)
        {
            lastTime = Time.time;

            GameObject footprint = Instantiate(Resources.Load("Prefabs/Blood/Footprint/Footprint")) as GameObject;
            footprint.name = "Footprint";
            footprint.transform.position = position.position;
            footprint.transform.eulerAngles = position.eulerAngles;
        }
    }
}
