/*
 * Moves the object forward along z from its start position, wrapping back every tileSizeZ units so
 * it loops.
 */
using UnityEngine;

public class BackgroundScroll : MonoBehaviour {

	public float scrollSpeed;
	public float tileSizeZ;

	private Vector3 startPosition;

	void Start ()
	{
		startPosition = transform.position;
	}

	void Update ()
	{
		// E.g. speed 2, tile 10, at 6 seconds: 12 wraps to 2.
		float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
		transform.position = startPosition + Vector3.forward * newPosition;
	}
}
