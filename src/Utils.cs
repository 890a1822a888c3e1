/*
 * Static helpers shared across the game: movement-step formulas, random values, tagged logging, a
 * battery reading, scene item activation, popup creation, a cached sound lookup, language loading
 * and shop purchase handling. Most of them read or write the shared state in GameConstants and
 * persist it through SaveLoadData and SPlayerPrefs. ClearGameData resets that state, saves it,
 * clears challenges and then calls LoadPlayersData, which reapplies the active player and its
 * music. OnBuyButtonClick applies an item's effect before adjusting currency, counting statistics
 * and saving.
 */
using System;
using System.IO;
using JsonClasses;
using FentaVo;

using UnityEngine;

static public class Utils
{
    /// <summary>
    /// Prefix put before every message from LOG_ERROR and LOG_DEBUG.
    /// </summary>
    private const string Tag = "FentaVo:       ";
    /// <summary>
    /// Player list parsed by LoadPlayersData and kept for later reloads.
    /// </summary>
    static private Players Players;
    
    public static float GetHorisontalBirdPosition(float speed)
    {
        // Float arithmetic scaled by 5/480; for example speed 96 gives DEFAULT_SPEED times 1.0.
        return speed * GameConstants.Speed.DEFAULT_SPEED * 5 / 480;
    }

    public static float GetNewPLayerPosition(float speed)
    {
        // Same 5/480 scaling without DEFAULT_SPEED: speed 96 gives 1.0, speed 48 gives 0.5.
        return speed * 5 / 480;
    }

    public static float GetNewFallingPosition(float speed)
    {
        // Falling step adds the extra speed to the energy and default speeds before scaling.
        return (GameConstants.Speed.ENERGY_SPEED + GameConstants.Speed.DEFAULT_SPEED + speed) * 5 / 480;
    }

    public static float GetNewFloorPosition()
    {
        return (GameConstants.Speed.ENERGY_SPEED + GameConstants.Speed.DEFAULT_SPEED) * 5 / 480;
    }

    public static bool RandomBool()
    {
        // The integer overload of Random.Range excludes its max, so the result is 0 or 1 and this
        // is true about half the time.
        return UnityEngine.Random.Range(0, 2) == 1;
    }

    public static int RandomRange(int min, int max)
    {
        // The max is exclusive for ints, while the float overload below includes its max.
        return UnityEngine.Random.Range(min, max);
    }

    public static float RandomRange(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static void LOG_ERROR(string Text)
    {
        UnityEngine.Debug.LogError(Tag + Text);
    }

    public static void LOG_DEBUG (string Text)
    {
        UnityEngine.Debug.Log(Tag + Text);
    }

    public static int GetBatteryLevel()
    {
        try
        {
            // Reads a system file that is expected to hold a single integer.
            string Text = File.ReadAllText("/sys/class/power_supply/battery/capacity");
            return Int32.Parse(Text);
        }
        catch (Exception ex)
        {
            LOG_ERROR("Failed to read battery power; " + ex.Message);
        }
        // Returns -1 when the file can't be read or parsed, so callers can tell failure from a
        // real level.
        return -1;
    }

    public static void CreateFile(string filePath)
    {
        if (!File.Exists(filePath))
        {
            // Dispose releases the handle right away, so the empty file can be opened again
            // immediately.
            File.Create(filePath).Dispose();

        }
    }

    public static void ActivateItem(GameObject Parent, string Path, bool SetColor = false)
    {
        Transform item = Parent.transform.Find(Path);
		if (item != null)
		{
            // A random tint is applied only about half the time, and only when SetColor is true.
            if (SetColor && RandomBool())
            {
                SpriteRenderer sr = item.gameObject.GetComponent<SpriteRenderer>();
                if (sr != null)
                {
                    // Any hue, with saturation about 0.12–0.24 and value about 0.31–0.63, which
                    // gives a muted, darker colour.
                    sr.color = Color.HSVToRGB(RandomRange(0f, 1f), RandomRange(30f / 255, 60f / 255), RandomRange(80f / 255, 160f / 255));
                }
            }
            item.gameObject.SetActive(true);
			// The parent and grandparent are activated too, so the item shows even if they were
			// inactive.
			item.parent.gameObject.SetActive (true);
			item.parent.parent.gameObject.SetActive (true);

			// Only direct children are activated, not deeper descendants.
			for (int i = 0; i < item.childCount; i++) {
				item.GetChild (i).gameObject.SetActive (true);
			}

            SpriteRenderer parentRenderer = Parent.gameObject.GetComponent<SpriteRenderer>();
            if (parentRenderer != null)
            {
                parentRenderer.color = Color.white;
            }
		}
    }

    public static void ClearGameData()
    {
        // The steps run in order: reset memory, persist the reset, clear challenges, then reload
        // player and music from the fresh state.
        GameConstants.ResetGameData();

        SaveLoadData.SaveData();
        SaveLoadData.SaveTutorialProgress();
        ChallengeUtils.ClearChallenges();
        LoadPlayersData();
    }

    public static void LoadPlayersData()
    {
        var jsonDataFile = Resources.Load<TextAsset>("JsonData/Players");
        Players = JsonUtility.FromJson<Players>(jsonDataFile.text);

        if (Players == null)
        {
            LOG_ERROR("Players data is empty");
        }

        // Runs before ActivePlayer is used as the list index on the next line.
        SaveLoadData.GetActivePlayer();
        GameConstants.Player.Set(Players.PlayersList[GameConstants.ActivePlayer]);
        // The clip is reassigned first, so Play or Stop acts on the new player's music.
        GameConstants.backgroundMusic.clip = Resources.Load<AudioClip>(GameConstants.Player.Music);
        if (!GameConstants.Settings.isMusicOn)
        {
            GameConstants.backgroundMusic.Stop();
        }
        else
        {
            GameConstants.backgroundMusic.Play();
        }
    }

    public static void OnBuyButtonClick(JsonClasses.ShopItem shopItem, int ordedCount,int multiplier, int Price)
    {
        // The order count is saved first, so even the surprise item, which returns early, is
        // counted.
        SaveLoadData.SaveOrderCountData(shopItem.ID, ordedCount + 1);
        if (shopItem.ID.Equals("com.quaravel.fentavo.lernhelmetskill"))
        {
            GameConstants.HelmetSlot += 1;
            GameConstants.isHelmetEnabled = true;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.lernkatanaskill"))
        {
            GameConstants.KatanaSlot += 1;
            GameConstants.isKatanaEnabled = true;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.lernenergyskill"))
        {
            GameConstants.EnergySlot += 1;
            GameConstants.isEnergyEnabled = true;
            Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue(shopItem.AfterOrderText));
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.coinx2"))
        {
            GameConstants.Shop.MoneyMultiplier = 2;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.moneymuliplier"))
        {
            GameConstants.Shop.MoneyMultiplier2 = multiplier;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.alienbloodx2"))
        {
            GameConstants.Shop.AlienBloodMultiplier = 2;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.removeads"))
        {
            GameConstants.Shop.RemoveAds = true;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.coins.surprise"))
        {
            // Skips the challenge check, the currency change, the statistics and SaveData.
            return;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.increaseshieldtime"))
        {
            GameConstants.Shop.ShieldTime = multiplier;
        }
        if (shopItem.ID.Equals("com.quaravel.fentavo.increaseenergydtime"))
        {
            GameConstants.Shop.EnergyTime = multiplier;
        }

        ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Buy, shopItem.ID, 1, true);

        // When both Price and Coin are set, the item grants Coin of the chosen currency. When both
        // are zero, or Price is zero and Coin is not, the balances stay the same.
        if (shopItem.Price != 0 && shopItem.Coin != 0)
        {
            if (shopItem.IsAlienBlood)
            {
                GameConstants.AlienBlood += shopItem.Coin;
            }
            else
            {
                GameConstants.Money += shopItem.Coin;
            }
        }
        else if (shopItem.Coin == 0)
        {
            if (shopItem.IsAlienBlood)
            {
                // Alien blood uses the item's own Price when it is positive, otherwise the passed
                // Price; for example item Price 0 and Price 50 deduct 50.
                GameConstants.AlienBlood -= shopItem.Price > 0 ? (int)shopItem.Price : Price;
            }
            else
            {
                GameConstants.Money -= Price;
                // Only money spending reports a Spend challenge, with the amount deducted.
                ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Spend, "Money", Price, true);
            }
        }

        SaveDataForStatistics(shopItem);
        SaveLoadData.SaveData();
    }

    public static void SaveDataForStatistics(JsonClasses.ShopItem shopItem)
    {
        // A per-ID purchase counter kept in SPlayerPrefs, separate from the count passed to
        // SaveOrderCountData.
        int boughtsCountFromPrefs = SPlayerPrefs.GetInt(shopItem.ID, 0);
        SPlayerPrefs.SetInt(shopItem.ID, boughtsCountFromPrefs + 1);
        SPlayerPrefs.Save();
    }

    public static void AddScore(int score)
    {
        GameConstants.Score += score;
        // Clears the flag once per run, the first time the score passes a best score greater than
        // 1.
        if (GameConstants.BestScore > 1 && GameConstants.Score > GameConstants.BestScore && GameConstants.isBestScoreSound)
        {
            GameConstants.isBestScoreSound = false;
        }
    }

    public static GameObject ShowPopupOkWindow (string text)
	{
		GameObject Res = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/UI/PopupOkWindow"));
        PopupWindow popupwindow = Res.GetComponent<PopupWindow>();
        // The instance is returned even if the prefab has no PopupWindow, in which case it is left
        // uninitialised.
        if (popupwindow != null)
        {
            popupwindow.Initialize(text);
        }
		return Res;
	}

    public static GameObject ShowPopupOkCancelWindow(string[] texts)
    {
        GameObject Res = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/PopupOkCancelWindow"));
        PopupWindow popupwindow = Res.GetComponent<PopupWindow>();
        if (popupwindow != null)
        {
            popupwindow.Initialize(texts);
        }
        return Res;
    }

    public static bool IsGodMode()
    {
        // True when any of the three god-mode flags is set.
        return GameConstants.isGodModeRevive || GameConstants.isGodModeShield || GameConstants.isGodModeFalling;
    }

    public static AudioClip GetAudioClip(string path)
    {
        AudioClip audioClip = null;

        // Returns null for a null or empty path without touching the cache.
        if (String.IsNullOrEmpty(path))
        {
            return audioClip;
        }

        if (GameConstants.SoundsDictionary.ContainsKey(path))
        {
            audioClip = GameConstants.SoundsDictionary[path];
        }
        else
        {
            audioClip = Resources.Load<AudioClip>(path);
            if (audioClip != null)
            {
                // Only successful loads are cached, so a missing clip is looked up again on every
                // call.
                GameConstants.SoundsDictionary.Add(path, audioClip);
            }
        }
        return audioClip;
    }

    public static void LoadLanguage ()
    {
        // On first run the language is chosen from the system language, stored in the settings and
        // loaded.
        if (String.IsNullOrEmpty(GameConstants.Settings.Language))
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                GameConstants.Settings.Language = "Russian";
                LocalizationManager.LoadLocalizedText("Localization/localizedText_ru");
            }
            else
            {
                GameConstants.Settings.Language = "English";
                LocalizationManager.LoadLocalizedText("Localization/localizedText_en");
            }
        }
        else
        {
            switch (GameConstants.Settings.Language)
            {
                case "English":
                    LocalizationManager.LoadLocalizedText("Localization/localizedText_en");
                    break;
                case "Russian":
                    LocalizationManager.LoadLocalizedText("Localization/localizedText_ru");
                    break;
                // An unrecognised stored language loads no localisation file.
                default:
                    break;
            }
        }
    }
}
