/*
 * Gives each footprint a random sprite on start, then carries it back along z with the floor every
 * frame until it passes the screen minimum and is destroyed.
 */
using UnityEngine;

public class BloodFootprint : MonoBehaviour
{
    void Start()
    {
        SpriteRenderer spriteRenderer = this.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = InitializeTTT.Instance.GetFootprintSprite($"Footprint_{Utils.RandomRange(0, 116)}");

    }

    void Update()
    {
        if (GameConstants.isGameOver)
        {
            return;
        }
        // Movement stops while the game is over, so footprints freeze in place.
        float delta = Time.deltaTime * Utils.GetNewFloorPosition();
        transform.position += delta * Vector3.back;
        if (transform.position.z < GameConstants.Game.UnityScreenMin)
        {
            Destroy(gameObject);
        }
    }

}
