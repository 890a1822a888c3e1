/*
 * Spins child 0 about z by RotationSpeed degrees every physics step. Initialize stores the
 * parameters, and when a trigger's object name matches one of their Blood IDs, child 0's sprite is
 * swapped for BloodFan.
 */
using UnityEngine;
using JsonClasses;

public class AC : MonoBehaviour
{
    public Sprite BloodFan;
    JsonClasses.EnemyParam enemyParam;
	public float RotationSpeed = 10;

	public void Initialize(JsonClasses.EnemyParam enemyParam)
	{
		this.enemyParam = enemyParam;
	}

	void FixedUpdate ()
	{
		transform.GetChild(0).Rotate(new Vector3(0, 0,RotationSpeed));
    }
    
    void OnTriggerEnter(Collider collider)
    {
        // Before Initialize the parameters are null, so triggers are ignored.
        if(enemyParam != null && enemyParam.Blood != null)
        {
            foreach (var blood in enemyParam.Blood)
            {
                if (collider.gameObject.name.Equals(blood.ID))
                {
                    SetFanBlood();
                }
            }
        }
    }

    void SetFanBlood()
    {
        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = BloodFan;
    }
}
