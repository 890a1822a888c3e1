/*
 * Runs the in-game death screen as a singleton. ShowDeadUI opens it with the player's alien blood
 * and a death image sequence chosen from JSON by player and death ID. The buttons unlock after a
 * short delay. Revival can be paid in alien blood at a price that climbs with each revival, paid
 * at a higher price with an item refill added, or earned by a completed rewarded ad. Each revival
 * path ends in Revival, which clears shield and energy state and starts revive invulnerability.
 * GameOver instead saves and loads the game-over scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class DeadUI : MonoBehaviour {

	/// <summary>
	/// The first instance is kept, and later ones destroy their own object.
	/// </summary>
	public static DeadUI Instance {get; private set;}
	public Canvas canvas;

	public Button gameover; // backToMenu
	public Text alienBlood;

	public Button revivalAB; //revival by alienBlood
	public Button revivalBonus; //revival by bonus
	public Button revivalAds; //revival by ads

	public Text revivalABText; //revivel AB Count
	public Text revivalBonusABText; //revival AB by bonus
	public Text revivalBonusKatanaText; //number of revived katana
	public Text revivalBonusHelmetText; //number of revived helmets
	public Text revivalBonusEnergyText; //number of revived energy

	public Image image;
	/// <summary>
	/// Becomes true only once the buttons unlock, and gates the Escape shortcut to GameOver.
	/// </summary>
	bool isActive = false;

	/// <summary>
	/// Both tables are indexed by RevivalCount. Past their end, the increment is added for each
	/// revival beyond the last entry; for example, RevivalCount 9 costs 100 + 50 = 150, and the
	/// bonus costs 200 + 100 = 300.
	/// </summary>
	int[] ABPrice = new int[] { 1, 5, 10, 15, 20, 30, 50, 75, 100 }; //ab price by revival
	int ABPriceIncrement = 50; //by each revival
	int[] ABBonusPrice = new int[] { 10, 20, 30, 50, 70, 100, 130, 170, 200 }; //ab bonus price by revival
	int ABBonusPriceIncrement = 100; //by each revival
	int KatanaRefill = 5; //katanas to revival
	int HelmetRefill = 5; //helmets to revival
	int EnergyRefill = 1; //energy to revival

	JsonClasses.Deads deadsList;
	/// <summary>
	/// Starts empty, so ChangeDeadsImage shows nothing until a matching death is found.
	/// </summary>
	JsonClasses.DeadParams deadParams = new JsonClasses.DeadParams();
	GameObject player;

	const float delayTime = 0.75f;

	void LoadDeadsData () {
		// Parses Resources/JsonData/Deads with JsonUtility; a null result is only logged.
		TextAsset deadsAsset = Resources.Load<TextAsset>("JsonData/Deads");
		deadsList = JsonUtility.FromJson<JsonClasses.Deads>(deadsAsset.text);
		if ( deadsList == null ) {
			Utils.LOG_ERROR( "Deads data is empty" );
		}
	}

	private void Awake() {

		if ( Instance == null ) {
			Instance = this;
		}
		else if ( Instance != this ) {
			Destroy(gameObject);
		}
		LoadDeadsData();
	}
	
	private void Update() {
		if (player == null) {
			// The player is looked up by tag until found, because ShowDeadUI reads its position.
			player = GameObject.FindGameObjectWithTag("Player");
		}
		if (Input.GetKeyDown (KeyCode.Escape) && isActive) {
			GameOver();
		} 
	}

	IEnumerator ChangeDeadsImage () {
		if(deadParams.Images != null && deadParams.Images.Length > 0) {
			// Shows each sprite path in turn, holding each for TimeBetweenImages seconds.
			for(int i = 0; i < deadParams.Images.Length; ++i) {
				image.sprite = Resources.Load<Sprite>(deadParams.Images[i]);
				yield return new WaitForSeconds(deadParams.TimeBetweenImages);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Finds the entry for the current player ID, then the death with the given ID. The break only
	/// ends the inner search.
	/// </summary>
	void FillDeadImageParams (string ID) {
		for(int i = 0; i < deadsList.deadsList.Length; ++i) {
			if(deadsList.deadsList[i].ID.Equals(GameConstants.Player.ID)) {
				for(int j = 0; j < deadsList.deadsList[i].Deads.Length; ++j) {
					if(deadsList.deadsList[i].Deads[j].ID.Equals(ID)) {
						deadParams = deadsList.deadsList[i].Deads[j];
						StartCoroutine(ChangeDeadsImage());
						break;
					}
				}
			}
		}
	}
	
	public void ShowDeadUI(string ID) {
		// Calls made while the screen is already showing are ignored.
		if (canvas.enabled)
			return;
		canvas.enabled = true;
		isActive = false;
		alienBlood.text = GameConstants.AlienBlood.ToString("N0");
		FillDeadImageParams(ID);
		float z = player.transform.position.z + 2f;
		// The panel's height follows the player's depth: y = 400 + 40 * (z + 2). A player at z 2
		// gives 400 + 160 = 560.
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 400 + 160 * z / 4);
		EnableAllButtons(false);
		// All buttons stay locked for delayTime so the screen cannot be dismissed by an accidental
		// tap.
		StartCoroutine(EnableButtons(delayTime));
	}
	
	IEnumerator EnableButtons (float delay) {
		yield return new WaitForSeconds(delay);
		EnableAllButtons(true);
		isActive = true;
	}

	/// <summary>
	/// Each revival button needs both the enable flag and its own condition. Calling the price
	/// getters also writes the current prices into their labels, which the revival handlers later
	/// read.
	/// </summary>
	void EnableAllButtons (bool enable) {
		gameover.interactable = enable;
		revivalAB.interactable = GameConstants.AlienBlood >= GetRevivalABPrice() && enable;
		revivalBonus.interactable = GameConstants.AlienBlood >= GetRevivalABBonusPrice() && enable;
		BonusButtonCheck();
		// Ad revival also needs a ready rewardedVideo placement and a remaining ad revival.
		revivalAds.interactable = enable && Advertisement.IsReady("rewardedVideo") && GameConstants.RevivalAdCount > 0;
	}

	int GetRevivalABPrice () {
		int price = 0;
		if (ABPrice.Length > GameConstants.RevivalCount) {
			price = ABPrice[GameConstants.RevivalCount];
		}
		else {
			price = ABPrice[ABPrice.Length-1] + ABPriceIncrement * (GameConstants.RevivalCount-ABPrice.Length+1);
		}
		revivalABText.text = price.ToString();
		return price;
	}
	
	int GetRevivalABBonusPrice () {
		int price = 0;
		if (ABBonusPrice.Length > GameConstants.RevivalCount) {
			price = ABBonusPrice[GameConstants.RevivalCount];
		}
		else {
			price = ABBonusPrice[ABBonusPrice.Length-1] + ABBonusPriceIncrement * (GameConstants.RevivalCount-ABBonusPrice.Length+1);
		}
		revivalBonusABText.text = price.ToString();
		return price;
	}

	/// <summary>
	/// The bonus button is shown only if some item is enabled and has a free slot. For example, 10
	/// katana slots plus an increase of 2, holding 9, leaves 3 free, so the refill is 3; with 8
	/// free the refill is capped at 5.
	/// </summary>
	void BonusButtonCheck () {
		bool anyItemEnabled = false, anySlotFree = false;
		if (GameConstants.isKatanaEnabled) {
			anyItemEnabled = true;
			// Refill amount is the free slot count, capped at KatanaRefill, HelmetRefill or
			// EnergyRefill; the bonus button is shown only if some slot has room.
			int freeSlots = GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc - GameConstants.Katana;
			if (freeSlots > 0) {
				anySlotFree = true;
			}
			revivalBonusKatanaText.transform.parent.gameObject.SetActive(freeSlots > 0);
			revivalBonusKatanaText.text = (freeSlots > KatanaRefill ? KatanaRefill : freeSlots).ToString();
		}
		else {
			revivalBonusKatanaText.text = "0";
			revivalBonusKatanaText.transform.parent.gameObject.SetActive(false);
		}
		if (GameConstants.isHelmetEnabled) {
			anyItemEnabled = true;
			int freeSlots = GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc - GameConstants.Helmet;
			if (freeSlots > 0) {
				anySlotFree = true;
			}
			revivalBonusHelmetText.transform.parent.gameObject.SetActive(freeSlots > 0);
			revivalBonusHelmetText.text = (freeSlots > HelmetRefill ? HelmetRefill : freeSlots).ToString();
		}
		else {
			revivalBonusHelmetText.text = "0";
			revivalBonusHelmetText.transform.parent.gameObject.SetActive(false);
		}
		if (GameConstants.isEnergyEnabled) {
			anyItemEnabled = true;
			// Energy capacity has no achievement increase, unlike katana and helmet.
			int freeSlots = GameConstants.EnergySlot - GameConstants.Energy;
			if (freeSlots > 0) {
				anySlotFree = true;
			}
			revivalBonusEnergyText.transform.parent.gameObject.SetActive(freeSlots > 0);
			revivalBonusEnergyText.text = (freeSlots > EnergyRefill ? EnergyRefill : freeSlots).ToString();
		}
		else {
			revivalBonusEnergyText.text = "0";
			revivalBonusEnergyText.transform.parent.gameObject.SetActive(false);
		}
		revivalBonus.gameObject.SetActive(anyItemEnabled && anySlotFree);
	}
	
	public void GameOver() {
		// Clears in-game challenge data and saves before leaving for the game-over scene.
		GameStatistics.ClearGameUIID();
		InitializeTTT.Instance.PlayDefaultButtonSound();
		ChallengeUtils.CleanInGameChallengesData();
		FentaVo.SaveLoadData.SaveData();
		SceneManager.LoadScene("GameOver");
		canvas.enabled = false;
	}
	
	public void RevivalAB() {
		InitializeTTT.Instance.PlayDefaultButtonSound();
		GameConstants.RevivalCount++;
		// The charge is parsed from the price label, so it is the price that was displayed, set
		// before RevivalCount was raised.
		GameConstants.AlienBlood -= int.Parse(revivalABText.text);
		FentaVo.SaveLoadData.SaveData();
		Revival();
	}
	
	public void RevivalBonus() {
		InitializeTTT.Instance.PlayDefaultButtonSound();
		GameConstants.RevivalCount++;
		GameConstants.AlienBlood -= int.Parse(revivalBonusABText.text);
		// Adds the refill amounts shown in the labels; items that are turned off show 0 and add
		// nothing.
		GameConstants.Katana += int.Parse(revivalBonusKatanaText.text);
		GameConstants.Helmet += int.Parse(revivalBonusHelmetText.text);
		GameConstants.Energy += int.Parse(revivalBonusEnergyText.text);
		FentaVo.SaveLoadData.SaveData();
		Revival();
	}
	
	void Revival() {
		// Cancels shield, fall and energy effects and starts revive invulnerability lasting
		// GuardFinishTime.
		GameConstants.isGodModeShield = false;
		GameConstants.isGodModeFalling = false;
		GameConstants.GodModeShieldTime = 0f;
		GameConstants.isRevive = true;
		GameConstants.isGodModeRevive = true;
		GameConstants.GodModeReviveTime = GameConstants.GuardFinishTime;
		GameConstants.isGameOver = false;
		GameConstants.isEnergy = false;
		GameConstants.EnergyTime = 0f;
		GameConstants.Speed.ENERGY_SPEED = 0f;
		canvas.enabled = false;
		// The death screen is closed, so Escape pauses again instead of ending the run.
		isActive = false;
		GameUI.Instance.UpdateData();
	}
	
	public void RevivalAds() {
		InitializeTTT.Instance.PlayDefaultButtonSound();
		// One ad revival is used as soon as the button is pressed.
		GameConstants.RevivalAdCount--;
		EnableAllButtons(false);
		if (Advertisement.IsReady("rewardedVideo")) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
			InitializeTTT.Instance.UploadAdsData("UnityAds", "RewardedVideo", "ReviveButton");
		}
		else {
			// No ad to show, so no result comes to enable the buttons again.
			EnableAllButtons(true);
		}
	}
	
	void HandleShowResult(ShowResult result) {
		// Only a finished ad revives the player. A skipped or failed ad leaves the death screen
		// open, and the buttons are re-enabled either way.
		switch (result) {
		case ShowResult.Finished:
			Revival();
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			break;
		}
		EnableAllButtons(true);
	}
}
