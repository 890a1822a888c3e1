/*
 * Spins about z at a random integer speed, chosen once at Start between the public limits, and
 * destroys itself once below UnityScreenMin.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	private int Speed;
	public int MinRotationSpeed = -4;
	public int MaxRotationSpeed = 4;

	// Use this for initialization
	void Start ()
    {
		Speed = Utils.RandomRange(MinRotationSpeed, MaxRotationSpeed);
	}
		
	void FixedUpdate ()
    {
		transform.Rotate(new Vector3(0, 0, Speed));
		if (transform.position.z < GameConstants.Game.UnityScreenMin)
		{
			Destroy(gameObject);
		}
	}
}
