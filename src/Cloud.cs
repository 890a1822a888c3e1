/*
 * Moves a cloud sideways and toward the viewer each frame once Initialize sets its speed and a 0.9
 * to 0.95 alpha, raising isCloudOnScreen while it lives.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {

	private bool isActive = false;
	private float Speed = 0f;

	public void Initialize(float Speed)
	{
		this.Speed = Speed;
		isActive = true;

		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Utils.RandomRange(0.9f, 0.95f));
	}

	private void Update()
	{
		if (GameConstants.isGameOver)
			return;

		if (!isActive)
			return;

		GameConstants.isCloudOnScreen = true;

		float deltaPoint = Time.deltaTime * Utils.GetHorisontalBirdPosition(Speed);
		float floorDelta = Time.deltaTime * Utils.GetNewFloorPosition();

		transform.position = new Vector3(transform.position.x + deltaPoint, transform.position.y, transform.position.z - floorDelta);

		// Passing the near z limit or x ±2.1333334 clears the flag and destroys the cloud.
		if (transform.position.z < GameConstants.Game.UnityScreenMin || transform.position.x > 2.1333334f || transform.position.x < -2.1333334f)
		{
			GameConstants.isCloudOnScreen = false;
			Destroy(gameObject);
		}

	}

}
