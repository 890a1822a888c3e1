using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu button badge showing how many active challenges are complete.
/// </summary>
public class ChallengeButton : MonoBehaviour {
	public GameObject ChalengeRBItem;
	public Text ChalengeRBCount;

	void OnEnable () {
		StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime * 2));
	}

	IEnumerator SlowUpdate(float time) {
		// Polls at twice the shared slow-update interval; the loop ends once the object is
		// deactivated, and starts again when it is enabled.
		while(gameObject.activeSelf) {
			SlowUpdate();
			yield return new WaitForSeconds(time);
		}
	}

	void SlowUpdate() {
		int completedCount = 0;
		for(int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			if(GameConstants.Challenges.ActiveChallenges[i].Completed) {
				completedCount++;
			}
		}
		ChalengeRBItem.SetActive(completedCount > 0);
		ChalengeRBCount.text = completedCount.ToString();
	}
}
