/*
 * Spawns the configured player prefab as a child of this object at scene start.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
	// Dynamic create template player prefab
    void Start()
    {
        GameObject newPlayer = Instantiate(Resources.Load(GameConstants.Player.Prefab), gameObject.transform) as GameObject;
        // Replaces Unity's "(Clone)" suffix so name checks for "Player", like RedLine's, match.
        newPlayer.name = "Player";
    }
}
