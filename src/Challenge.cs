/*
 * Runs the challenge screen, which shows the player's level bar, the next level-up reward and one
 * panel per active challenge, all read from and written back to the shared
 * GameConstants.Challenges state. On Awake it marks challenges whose collected count has reached
 * their quantity as completed. If any are complete, or ChallengeUtils reports a completed ordered
 * challenge, it plays an animation. The checkboxes pulse, completed panels slide out to the left,
 * ChallengeUtils supplies new active challenges, and the panels slide back in from the right. The
 * level bar is then recomputed, and a reward popup credits money and alien blood when the level
 * has risen. The animation repeats while further ordered challenges keep completing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Challenge : MonoBehaviour {
	public Slider levelBar;
	public Text level;
	public GameObject[] panels;
	public GameObject[] checks;
	public Toggle[] toggles;
	public Text[] texts;
	public Text[] xps;
	public Slider[] tasksBar;
	public Text[] tasksProgress;
	public Text levelUpCount;
	public Text alienBlood;
	public Text Money;
	public GameObject popupWindow;
	public Text popupAlienBlood;
	public Text popupMoney;

	/// <summary>
	/// Local X positions that completed panels leave to and re-enter from; a panel at rest sits at
	/// X 0.
	/// </summary>
	private float panelsMin = -505;
	private float panelsMax = 505;
	/// <summary>
	/// Equals the two 0.75 s scale tweens in AnimateCheckbox, so the panels only start moving once
	/// the checkbox pulse has ended.
	/// </summary>
	private const float checkBoxTime = 1.5f;
	private const float panelsTime = 1f;
	private const float totalAnimationTime = 5f;
	private int totalXP;
	/// <summary>
	/// A reward for index n is (start + increase * n) times the shop multiplier. For example, n = 2
	/// gives 1 + 2 = 3 alien blood and 1000 + 1500 * 2 = 4000 money, each before the multipliers.
	/// </summary>
	private int AlienBloodRewardStart = 1;
	private int MoneyRewardStart = 1000;
	private int AlienBloodRewardIncrease = 1;
	private int MoneyRewardIncrease = 1500;

	public void CloseWindow() {
		SceneManager.LoadScene("MainMenu");
	}

	void Awake() {
		// The panel, toggle, text and bar arrays are indexed by challenge position, so each must
		// have at least as many entries as there are active challenges.
		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			panels[i].SetActive(true);
		}
		SetPlayerLevel();
		SetChallengeData();
		// The toggles were filled just above, before IsSomeChallengeComplete marks new
		// completions, so they still show the earlier flags. Because of the short-circuit, the
		// ordered-challenge check runs only when no challenge completed here.
		if(IsSomeChallengeComplete() || ChallengeUtils.CheckCompleteActiveOrderedChallenge()) {
			StartCoroutine(StartAnimation());
		}
	}

	/// <summary>
	/// Only lowers the stored level and progress, and saves, when they are above what
	/// ChallengeUtils computes. A stored level that is lower is left as it is, so AnimatePanels can
	/// later see the rise and grant the reward.
	/// </summary>
	void Correctlevel() {
		int realLevel, realCompleted;
		ChallengeUtils.GetPlayerLevel(out realLevel, out realCompleted);
		if(GameConstants.Challenges.lastLevel > realLevel) {
			GameConstants.Challenges.lastLevel = realLevel;
			GameConstants.Challenges.lastCompleted = realCompleted;
			ChallengeUtils.SaveLastPlayerLevelAndCompleted();
		}
	}

	void SetPlayerLevel() {
		Correctlevel();
		level.text = LocalizationManager.GetLocalizedValue("Challenge_Level") + GameConstants.Challenges.lastLevel.ToString();
		levelBar.minValue = 0;
		// The bar needs (level + 2) * 1000 points, so level 3 needs 5000.
		levelBar.maxValue = (GameConstants.Challenges.lastLevel+2) * 1000;
		levelBar.value = GameConstants.Challenges.lastCompleted;
		levelUpCount.text = string.Format("{0}/{1}",GameConstants.Challenges.lastCompleted, (GameConstants.Challenges.lastLevel+2) * 1000);
		// The reward preview uses index level - 1, so at level 1 it shows 1 alien blood and 1000
		// money before the multipliers.
		SetRewardData(GameConstants.Challenges.lastLevel-1);
	}

	void GetPlayerLevel(out int newLewel, out int completed) {
		ChallengeUtils.GetPlayerLevel(out newLewel, out completed);
	}

	/// <summary>
	/// A challenge counts as complete when Quantity &gt; 0 and Collected &gt;= Quantity. Collected
	/// is clamped to Quantity, and the challenge's score is added to the XP total. Challenges with
	/// Quantity 0 never complete here. Any match returns true, including a challenge that was
	/// already marked.
	/// </summary>
	bool IsSomeChallengeComplete() {
		bool result = false;
		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			if(GameConstants.Challenges.ActiveChallenges[i].Quantity > 0 && 
			   GameConstants.Challenges.ActiveChallenges[i].Quantity <= GameConstants.Challenges.ActiveChallenges[i].Collected){
				GameConstants.Challenges.ActiveChallenges[i].Collected = GameConstants.Challenges.ActiveChallenges[i].Quantity;
				GameConstants.Challenges.ActiveChallenges[i].Completed = true;
				totalXP += GameConstants.Challenges.ActiveChallenges[i].Score;
				result = true;
			}
		}
		return result;
	}

	void SetChallengeData() {
		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			// The second child of each toggle is tinted white for challenges with a positive
			// quantity and gray otherwise.
			toggles[i].gameObject.transform.GetChild(1).GetComponent<Image>().color = GameConstants.Challenges.ActiveChallenges[i].Quantity>0? Color.white : Color.gray;
			toggles[i].isOn = GameConstants.Challenges.ActiveChallenges[i].Completed;
			// The localized challenge text is a format string whose {0} is replaced by the
			// quantity.
			texts[i].text = string.Format(LocalizationManager.GetLocalizedValue(GameConstants.Challenges.ActiveChallenges[i].Text),GameConstants.Challenges.ActiveChallenges[i].Quantity);
			tasksProgress[i].text = GameConstants.Challenges.ActiveChallenges[i].Collected.ToString() + "/" + GameConstants.Challenges.ActiveChallenges[i].Quantity.ToString();
			xps[i].text = string.Format(LocalizationManager.GetLocalizedValue("Challenge_XP"),GameConstants.Challenges.ActiveChallenges[i].Score);
			tasksBar[i].minValue = 0;
			tasksBar[i].maxValue = GameConstants.Challenges.ActiveChallenges[i].Quantity;
			tasksBar[i].value = GameConstants.Challenges.ActiveChallenges[i].Collected;
		}
	}

	void Update() {
		// Escape closes the reward popup if it is open; otherwise it leaves to the main menu.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			InitializeTTT.Instance.PlayDefaultButtonSound();
			if(!popupWindow.activeSelf)
				CloseWindow();
			else
				ClosePopupWindow();
		}
	}

	IEnumerator StartAnimation() {
		StartCoroutine(AnimateCheckbox());
		yield return new WaitForSeconds(checkBoxTime);
		StartCoroutine(AnimatePanels());
	}

	IEnumerator AnimateCheckbox() {
		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			if(GameConstants.Challenges.ActiveChallenges[i].Completed) {
				Tween.ScaleTo(checks[i], new Vector3(3,3,0), 0.75f, Tween.EaseType.CubeIn);
			}
		}
		yield return new WaitForSeconds(0.75f);
		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			if(GameConstants.Challenges.ActiveChallenges[i].Completed) {
				Tween.ScaleTo(checks[i], new Vector3(1,1,0), 0.75f, Tween.EaseType.CubeIn);
			}
		}
	}

	IEnumerator AnimatePanels() {
		// Snapshots the completion flags before SetNewActiveChallenges replaces the list, so the
		// panels that slid out are the ones brought back in.
		bool[] completedPanels = new bool[GameConstants.Challenges.ActiveChallenges.Count];

		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			completedPanels[i] = GameConstants.Challenges.ActiveChallenges[i].Completed;
			if(GameConstants.Challenges.ActiveChallenges[i].Completed) {
				Tween.MoveToX(panels[i], panelsMin, panelsTime, Tween.EaseType.BackIn, false);
			}
		}
		yield return new WaitForSeconds(panelsTime);
		SetNewActiveChallenges();
		for(int i=0; i<GameConstants.Challenges.ActiveChallenges.Count; ++i) {
			if(completedPanels[i]) {
				// Completed panels jump to the far right and slide in from there to the centre after
				// leaving to the left.
				panels[i].transform.localPosition = new Vector3(panelsMax, panels[i].transform.localPosition.y, 0);
				Tween.MoveToX(panels[i], 0, panelsTime, Tween.EaseType.BackOut, false);
				GameConstants.Challenges.lastCompleted++;
			}
		}
		yield return new WaitForSeconds(panelsTime);
		// Places every panel at exactly X 0 once the tweens have had time to finish, so none is
		// left offset.
		for(int j=0; j<GameConstants.Challenges.ActiveChallenges.Count; ++j) {
			panels[j].transform.localPosition = new Vector3(0, panels[j].transform.localPosition.y, 0);
		}
		int newLewel, completed;
		// Recomputes level and progress from ChallengeUtils now that the completed challenges have
		// been replaced, then saves the progress.
		ChallengeUtils.GetPlayerLevel(out newLewel, out completed);
		level.text = LocalizationManager.GetLocalizedValue("Challenge_Level") + newLewel.ToString();
		levelBar.minValue = 0;
		levelBar.maxValue = (newLewel+2) * 1000;
		levelBar.value = completed;
		GameConstants.Challenges.lastCompleted = completed;
		ChallengeUtils.SaveLastPlayerLevelAndCompleted();
		levelUpCount.text = string.Format("{0}/{1}",completed, (newLewel+2) * 1000);
		// lastLevel still holds the level from before this pass. On a rise from 2 to 3, the
		// credited reward uses index 3 - 2 = 1, which is 2 alien blood and 2500 money times the
		// multipliers. The preview then moves to index 2.
		if(GameConstants.Challenges.lastLevel < newLewel) {
			popupWindow.SetActive(true);
			popupAlienBlood.text = ((AlienBloodRewardStart + AlienBloodRewardIncrease * (newLewel-2)) * GameConstants.Shop.AlienBloodMultiplier).ToString();
			popupMoney.text = ((MoneyRewardStart + MoneyRewardIncrease * (newLewel-2)) * GameConstants.Shop.MoneyMultiplier).ToString();
			GameConstants.Money += (MoneyRewardStart + MoneyRewardIncrease * (newLewel-2)) * GameConstants.Shop.MoneyMultiplier;
			GameConstants.AlienBlood += (AlienBloodRewardStart + AlienBloodRewardIncrease * (newLewel-2)) * GameConstants.Shop.AlienBloodMultiplier;
			GameConstants.Challenges.lastLevel = newLewel;
			SetRewardData(newLewel-1);
			FentaVo.SaveLoadData.SaveData();
		}
		// If another ordered challenge is already complete, the rows are redrawn and the whole
		// animation runs again.
		if(ChallengeUtils.CheckCompleteActiveOrderedChallenge()) {
			SetChallengeData();
			StartCoroutine(StartAnimation());
		}
	}

	void SetNewActiveChallenges() {
		// ChallengeUtils swaps in the next active challenges, and the rows are redrawn from the
		// new list.
		ChallengeUtils.GetNewActiveChallenges();
		SetChallengeData();
	}

	void SetRewardData(int rewardIndex) {
		alienBlood.text = ((AlienBloodRewardStart + AlienBloodRewardIncrease * rewardIndex) * GameConstants.Shop.AlienBloodMultiplier).ToString();
		Money.text = ((MoneyRewardStart + MoneyRewardIncrease * rewardIndex) * GameConstants.Shop.MoneyMultiplier).ToString();
	}

	public void ClosePopupWindow() {
		popupWindow.SetActive(false);
	}
}
