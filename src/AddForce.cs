/*
 * Gives the Rigidbody one impulse at Start: x is random between the public horizontal limits, z is
 * random between 0.25 and 0.5, and y is zero.
 */
using UnityEngine;

public class AddForce : MonoBehaviour
{
    public Rigidbody rb;
	public float HorisontalForceMin = 0.5f;
	public float HorisontalForceMax = 1.5f;
    float VerticalForceMin = 0.25f;
    float VerticalForceMax = 0.5f;

    // Use this for initialization
    void Start ()
    {
        rb.AddForce(new Vector3(Utils.RandomRange(HorisontalForceMin, HorisontalForceMax), 0, Utils.RandomRange(VerticalForceMin, VerticalForceMax)), ForceMode.Impulse);
	}
}
