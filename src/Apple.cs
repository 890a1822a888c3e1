/*
 * Spins the object about z by RotationSpeed degrees each physics step, but only while its
 * SpriteRenderer is enabled.
 */
using UnityEngine;

public class Apple : MonoBehaviour
{
    private SpriteRenderer sr;
    public float RotationSpeed = 10;

    // Use this for initialization
    void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
    }
	
    void FixedUpdate ()
    {
        if (sr.enabled)
        {
            transform.Rotate(new Vector3(0, 0, RotationSpeed));
        }
    }
}
