/*
 * Shows one character entry in a selection menu: a price label, a small sprite for its locked,
 * selected or unselected state, and a large preview of the active character. Initialize reads the
 * entry's parameters and ownership flags to decide whether it can be chosen, then loads its
 * sprites. FixedUpdate finds the preview image by tag and refreshes the entry when another entry
 * changes the active player. On click, the entry at index 1 or 2 is bought once with money, which
 * feeds challenges and achievements. SetNewPlayerData then makes the entry the active player,
 * switches music and saves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FentaVo;
using UnityEngine.UI;

public class PlayerItem : MonoBehaviour
{
	public Image image;
	Image bigImage ;
	public Text price;
	public Button playerButton;

	private Sprite sprite_small_disabled;
	private Sprite sprite_small_unselected;
	private Sprite sprite_small_selected;
	private Sprite sprite_big;

	private JsonClasses.PlayerParams playerParams;
	private AudioClip playerMusic;
	string oldActivePlayerID;
	/// <summary>
	/// Starts true. Initialize narrows it for indices 1 and 2 by money or ownership, and forces it
	/// false for disabled entries.
	/// </summary>
	bool interactable = true;
	public void Initialize(JsonClasses.PlayerParams playerParams)
	{
		// Remembered so FixedUpdate can notice a switch made by another entry and refresh this
		// one.
		oldActivePlayerID = GameConstants.Player.ID;
		this.playerParams = playerParams;
		image.gameObject.SetActive(true);
		// Free entries hide the price. For indices 1 and 2, ownership then decides. For example,
		// with Index 1, Price 500, Money 300 and not yet ordered, the price stays visible and
		// interactable becomes false.
		price.gameObject.SetActive(playerParams.Price != 0);	
		price.text = playerParams.Price.ToString();	
		if (playerParams.Index == 1) {
			price.gameObject.SetActive(!GameConstants.isNinjaOrdered);
			interactable = playerParams.Price <= GameConstants.Money || GameConstants.isNinjaOrdered;
		}
		if (playerParams.Index == 2) {
			price.gameObject.SetActive(!GameConstants.isBuilderOrdered);
			interactable = playerParams.Price <= GameConstants.Money || GameConstants.isBuilderOrdered;
		}
		if (playerParams.Isdisabled) {
			interactable = false;
		}
  		// If any small sprite comes back null, SetPlayerImage leaves the image unchanged.
  		sprite_small_disabled = InitializeTTT.Instance.GetMainMenuSprite (playerParams.Image_UI_small_disabled);
		sprite_small_unselected = InitializeTTT.Instance.GetMainMenuSprite (playerParams.Image_UI_small_unselected);
		sprite_small_selected = InitializeTTT.Instance.GetMainMenuSprite (playerParams.Image_UI_small_selected);
		sprite_big = InitializeTTT.Instance.GetMainMenuSprite (playerParams.Image_UI_Big);
		SetPlayerImage();
		
		playerMusic = Utils.GetAudioClip(playerParams.Music);
	}

	void FixedUpdate()
	{
		// The preview image is looked up lazily by tag because it may not exist when Initialize
		// runs. The search repeats every fixed step until it is found.
		if (bigImage == null) {
			GameObject go =  GameObject.FindGameObjectWithTag("ActivePlayer");
			if(go != null){
				bigImage = go.GetComponent<Image>();
				SetPlayerImage();
			}
		}
		// Initialize stores the current ID again, so this refresh runs once per switch rather than
		// every step.
		if (oldActivePlayerID != null && !oldActivePlayerID.Equals (GameConstants.Player.ID)) {
			Initialize(playerParams);
			SetPlayerImage();
		}
	}

	IEnumerator LoadPlayerMusic()
	{
		yield return null;
	}

	private void SetPlayerImage()
	{
		if (sprite_small_disabled == null || sprite_small_unselected == null || sprite_small_selected == null) {
			return;
		}
		// A visible price means the entry is not owned yet, so it shows as disabled even when the
		// player can afford it.
		if(!interactable || price.gameObject.activeSelf){
			image.sprite = sprite_small_disabled;	
		}
		else if (playerParams.Index == GameConstants.Player.Index) {
			image.sprite = sprite_small_selected;
			// The preview is replaced only when the sprite names differ, which avoids reassigning
			// it on every refresh.
			if(sprite_big != null && bigImage != null && !bigImage.sprite.name.Equals(sprite_big.name)){
				bigImage.sprite = sprite_big;
			}
		}
		else {
			image.sprite = sprite_small_unselected;	
		}
	}

	public void OnPlayerClick()
	{
		InitializeTTT.Instance.PlayDefaultButtonSound();
		
		// A locked entry only shows its localized error text; nothing is bought or selected.
		if (!interactable) {
			Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue(playerParams.ErrorText));
			return;
		}

		// The purchase happens only once, guarded by the ordered flag. The Spend challenge
		// receives the full price as its amount.
		if (playerParams.Index == 1 && !GameConstants.isNinjaOrdered) {
			GameConstants.isNinjaOrdered = true;
			GameConstants.Achievements.BuyNinja = true;
			GameConstants.Money -= playerParams.Price;
			price.gameObject.SetActive(false);
			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Buy, "Ninja", 1, false);
			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Spend, "Money", playerParams.Price, true);

			CalculateAchievements.Calculate("Ninja");
			if(MainMenu.Instance != null){
				MainMenu.Instance.UpdateData();
			}
		}
		
		if (playerParams.Index == 2 && !GameConstants.isBuilderOrdered) {
			GameConstants.isBuilderOrdered = true;
			GameConstants.Achievements.BuyBuilder = true;
			
			GameConstants.Money -= playerParams.Price;
			price.gameObject.SetActive(false);
			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Buy, "Builder", 1, false);
			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Spend, "Money", playerParams.Price, true);
			
			CalculateAchievements.Calculate("Builder");
			if(MainMenu.Instance != null){
				MainMenu.Instance.UpdateData();
			}
		}
		
		if (playerParams.Isdisabled) {
			return;
		}
		SetNewPlayerData();
	}

	IEnumerator SetBackgroundMusic()
	{
		// Waits one frame before the clip is swapped and playback restarts.
		yield return null;
		GameConstants.backgroundMusic.clip = playerMusic;
		if (GameConstants.Settings.isMusicOn && GameConstants.backgroundMusic != null) {
			GameConstants.backgroundMusic.Stop ();
			GameConstants.backgroundMusic.Play ();
		}
	}

	void SetNewPlayerData()
	{

		GameConstants.Player.Set (playerParams);
		// Music restarts only when the index actually changes. ActivePlayer must be updated after
		// this comparison, or the restart would never happen.
		if (GameConstants.ActivePlayer != playerParams.Index) {
			StartCoroutine(SetBackgroundMusic ());
		}
		GameConstants.ActivePlayer = playerParams.Index;
		
		// The new active player is stored first, and LoadData then reads saved data back after the
		// switch.
		FentaVo.SaveLoadData.SetActivePlayer ();
		FentaVo.SaveLoadData.LoadData ();
		
	}

}
