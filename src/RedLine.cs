using UnityEngine;

/// <summary>
/// Tutorial marker that turns itself off once the hero, named "Player", touches it.
/// </summary>
public class RedLine : MonoBehaviour
{
	// Hide red line for start tutorial game
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.name.Equals("Player"))
        {
        	GameConstants.Tutorial.isRedLine = true;
            gameObject.SetActive (false);
        }
    }
}
