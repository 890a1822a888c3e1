/*
 * Settings screen that mirrors the global settings into toggles, an input field and language
 * switches. Start fills the controls and starts a repeating coroutine that applies the music
 * toggle and the debug panel live. Every other value is written back only in CloseSettings, which
 * saves and returns to the main menu. Other buttons open the cheats, statistics or tutorial
 * scenes, wipe shop purchase data, or issue a new app ID.
 */
using UnityEngine;
using System;
using System.Collections;
using FentaVo;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
	public Text UIID;
	public GameObject DebugItems;
	public InputField Name;

	public Toggle Debug, Misic, Sfx, Tips, PushNitification, Lang_eng, Lang_rus;
	public Text Version;
	JsonClasses.ShopItems shopItems;
	/// <summary>
	/// Fills the shopItems field that ClearGameData iterates right after each call.
	/// </summary>
	void ReadShopItemsData(string Path){
		TextAsset shopItemsAsset = Resources.Load<TextAsset>(Path);
		shopItems = JsonUtility.FromJson<JsonClasses.ShopItems>(shopItemsAsset.text);
		if (shopItems == null) {
			Utils.LOG_ERROR("ShopItems data is empty");
		}
	}
	
	void Start()
	{
		UIID.text = SPlayerPrefs.GetString("AppUIID",string.Empty);
		Version.text = Application.version;
		Debug.isOn = GameConstants.Settings.isDebug;
		Misic.isOn = GameConstants.Settings.isMusicOn;
		Sfx.isOn = GameConstants.Settings.isSfxOn;
		this.Tips.isOn = GameConstants.Settings.isTipsOn;
		PushNitification.isOn = GameConstants.Settings.isPushNotificationOn;
		Name.text = GameConstants.Settings.Name;
		// Only these two language values check a toggle; any other value leaves both toggles
		// unchanged.
		switch(GameConstants.Settings.Language){
			case "English":Lang_eng.isOn = true; break;
			case "Russian":Lang_rus.isOn = true; break;
		}
		
		StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime));
	}

	IEnumerator SlowUpdate(float time)
	{
		// Runs SlowUpdate at once, then once every interval until the component is destroyed.
		while(true){
			SlowUpdate();
			yield return new WaitForSeconds(time);
		}
	}
	
	/// <summary>
	/// Set from the input field's change event, so CloseSettings writes the name only after the
	/// user has edited it.
	/// </summary>
	bool isNameChanded = false;
	public void OnEditValueChanged(string value){
		isNameChanded = true;
	}
	void SlowUpdate()
	{
		GameConstants.Settings.isMusicOn = Misic.isOn;
		DebugItems.SetActive(Debug.isOn);
		
		// Playback follows the music toggle while the screen is open; the other toggles wait for
		// CloseSettings.
		if (!GameConstants.Settings.isMusicOn && GameConstants.backgroundMusic.isPlaying)
		{
			GameConstants.backgroundMusic.Stop();									
		}
		
		if (GameConstants.Settings.isMusicOn && !GameConstants.backgroundMusic.isPlaying)
		{			
			GameConstants.backgroundMusic.Play();									
		}
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			CloseSettings();
		}
	}
	
	public void CloseSettings()
	{	
		InitializeTTT.Instance.PlayDefaultButtonSound();

		GameConstants.Settings.isMusicOn = Misic.isOn;
		GameConstants.Settings.isSfxOn = Sfx.isOn;
		// Tips are flagged to show again only when they go from off to on.
		if (Tips.isOn && !GameConstants.Settings.isTipsOn) {
			GameConstants.Settings.needShowTips = true;
		}
		GameConstants.Settings.isTipsOn = Tips.isOn;
		GameConstants.Settings.isPushNotificationOn = PushNitification.isOn;

		// An empty or unedited name keeps the stored name and skips the nickname update.
		if (!String.IsNullOrEmpty (Name.text) && isNameChanded) {
			GameConstants.Settings.Name = Name.text;
			InitializeTTT.Instance.UpdateNickName ();
		}

		// Saved before the scene change, so the menu scene sees the new values.
		FentaVo.SaveLoadData.SaveData();
		SceneManager.LoadScene("MainMenu");
	}
	
	public void ShowCheats()	
	{		
		InitializeTTT.Instance.PlayDefaultButtonSound();
		SceneManager.LoadScene("Cheats");
	}

	public void ShowStatistics()	
	{
		InitializeTTT.Instance.PlayDefaultButtonSound();
		SceneManager.LoadScene("Statistics");
	}

	public void ShowTutorial()	
	{
		InitializeTTT.Instance.PlayDefaultButtonSound();
		// Tutorial progress is cleared and saved before the tutorial scene loads, so it starts
		// from the beginning.
		GameConstants.Tutorial.Clear();
		SaveLoadData.SaveTutorialProgress ();
		SceneManager.LoadScene("Tutorial");
	}
	
	/// <summary>
	/// Resets every item ID in three shop lists: each stored value becomes 0 and each order count
	/// becomes -1. An ID that appears in more than one list is simply reset again.
	/// </summary>
	public void ClearGameData()
	{	
		InitializeTTT.Instance.PlayDefaultButtonSound();
		ReadShopItemsData("JsonData/ShopItemsX3_1");
		foreach (JsonClasses.ShopItem item in shopItems.shopItemsList) {
			SPlayerPrefs.SetInt (item.ID, 0);
			FentaVo.SaveLoadData.SaveOrderCountData(item.ID, -1);
		}
		ReadShopItemsData("JsonData/ShopItemsX3_2");
		foreach (JsonClasses.ShopItem item in shopItems.shopItemsList) {
			SPlayerPrefs.SetInt (item.ID, 0);
			FentaVo.SaveLoadData.SaveOrderCountData(item.ID, -1);
		}
		ReadShopItemsData("JsonData/ShopItems");
		foreach (JsonClasses.ShopItem item in shopItems.shopItemsList) {
			SPlayerPrefs.SetInt (item.ID, 0);
			FentaVo.SaveLoadData.SaveOrderCountData(item.ID, -1);
		}
		SPlayerPrefs.Save();
		Utils.ClearGameData();
	}
	
    #region DEBUG	
	public void OnNewUIID()
	{
		// The stored ID is emptied before GetAppUIID is asked for one, and the app start stats are
		// then sent again.
		SPlayerPrefs.SetString("AppUIID",string.Empty);
		SPlayerPrefs.Save();
		UIID.text = GameStatistics.GetAppUIID();
		InitializeTTT.Instance.SendAppStartStats (GameStatistics.AppStartJson ());
	}
	#endregion
	public void Englsh(){		
		// Toggle callbacks also fire when a toggle turns off, so acting only on isOn avoids
		// reloading the language twice when switching.
		if(Lang_eng.isOn){
			GameConstants.Settings.Language = "English";
			Utils.LoadLanguage ();
		}
	}
	
	public void Russian(){
		if(Lang_rus.isOn){
			GameConstants.Settings.Language = "Russian";
			Utils.LoadLanguage ();
		}
	}
}
