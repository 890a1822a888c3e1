/*
 * Builds the JSON payloads sent as analytics, one when the app starts and one when a game ends,
 * plus helpers that read device and Unity system info. A device key is created once and kept in
 * SPlayerPrefs under "AppUIID". A per-game key lives in a static field until ClearGameUIID resets
 * it. AppStartJson reads GameConstants.InstallReferrer, so GetReffererId must run first for the
 * referrer to appear. Both JSON builders pass the StatisticsJSON classes to Unity's JsonUtility.
 */
using UnityEngine;

public static class GameStatistics
{
    /// <summary>
    /// Empty means there is no game key yet; GetGameUIID fills it on demand, and ClearGameUIID
    /// empties it so the next game gets a new one.
    /// </summary>
    private static string GameUUID = string.Empty;

    /// <summary>
    /// start app
    /// </summary>
    public static string AppStartJson()
    {
        // Stays empty if anything in the try block throws, so callers get an empty string instead
        // of an exception.
        string jsonStats = string.Empty;
        try
        {
            StatisticsJSON.StartAppStats stats = new StatisticsJSON.StartAppStats();

            // Read before GetAppUIID runs at stats.UUID, because that call creates and saves the
            // key; reading it afterwards would never see a first run.
            string savedUUID = SPlayerPrefs.GetString("AppUIID", string.Empty);

            // On first run the device fields and Language are filled; later runs keep the
            // defaults of a new StartAppStats.
            if (string.IsNullOrEmpty(savedUUID)) //first run
            {
                stats.DeviceName = GetDeviceName();
                stats.AppVersion = GetAppVersion();
                stats.AndroidVersion = GetAndroidVersion();
                stats.Processor = GetProcessorProperties();
                stats.MemoySizeMB = GetSystemMemorySize();
                stats.Resolution = GetResolution();
                stats.GraphicsDeviceName = GetGraphicsDeviceName();
                stats.GraphicsMemorySizeMB = GetGraphicsMemorySize();
                stats.Language = GetLanguage();
            }

            stats.UUID = GetAppUIID();
            // Holds whatever GetReffererId stored earlier; if that has not run or has failed, the
            // constant's current value is sent.
            stats.InstallReferrer = GameConstants.InstallReferrer;
            stats.DateTime = GetDateTime();
            stats.TimeZone = GetTimeZone();
            jsonStats = JsonUtility.ToJson(stats);
        }
        catch
        {
        }

        return jsonStats;
    }

    /// <summary>
    /// get unique key for each game, also post to GameOverStatistics
    /// </summary>
    public static string GetGameUIID()
    {
        // Lazy creation means repeated calls within one game return the same GUID, including the
        // one GameStatsJson embeds. Unlike the device key, this one keeps its hyphens.
        if (string.IsNullOrEmpty(GameUUID))
            GameUUID = System.Guid.NewGuid().ToString();
        return GameUUID;
    }

    public static void ClearGameUIID()
    {
        GameUUID = string.Empty;
    }

    /// <summary>
    /// collect game stats and package it into JSON
    /// </summary>
    public static string GameStatsJson()
    {
        int count;

        StatisticsJSON.GameOverStats gameOverStats = new StatisticsJSON.GameOverStats();
        gameOverStats.DateTime = GetDateTime();
        gameOverStats.TimeZone = GetTimeZone();
        gameOverStats.UUID = GetAppUIID();
        gameOverStats.GameUUID = GetGameUIID();
        gameOverStats.WasKilledBy = GameConstants.WasKilledBy;
        gameOverStats.PlayerID = GameConstants.Player.ID;

        // The array length must be one more than the highest index written below: with 15 slots,
        // indexes 0 to 14 are used, and writing index 15 would throw IndexOutOfRangeException.
        count = 15;
        gameOverStats.totalAchievements = new StatisticsJSON.Achievements[count];
        for (int i = 0; i < count; i++)
        {
            // Each slot needs an object first, because a new array holds nulls and the ID and
            // Count writes below would otherwise throw.
            gameOverStats.totalAchievements[i] = new StatisticsJSON.Achievements();
        }

        gameOverStats.totalAchievements[0].ID = "DeadCntr";
        gameOverStats.totalAchievements[0].Count = GameConstants.Achievements.DeadCntr;

        gameOverStats.totalAchievements[1].ID = "ManCntr";
        gameOverStats.totalAchievements[1].Count = GameConstants.Achievements.ManCntr;

        gameOverStats.totalAchievements[2].ID = "TitsCntr";
        gameOverStats.totalAchievements[2].Count = GameConstants.Achievements.TitsCntr;

        gameOverStats.totalAchievements[3].ID = "CatCntr";
        gameOverStats.totalAchievements[3].Count = GameConstants.Achievements.CatCntr;

        gameOverStats.totalAchievements[4].ID = "BrickCntr";
        gameOverStats.totalAchievements[4].Count = GameConstants.Achievements.BrickCntr;

        gameOverStats.totalAchievements[5].ID = "BottleCntr";
        gameOverStats.totalAchievements[5].Count = GameConstants.Achievements.BottleCntr;

        gameOverStats.totalAchievements[6].ID = "WFPotCntr";
        gameOverStats.totalAchievements[6].Count = GameConstants.Achievements.WFPotCntr;

        gameOverStats.totalAchievements[7].ID = "FirstKatana";
        // Flags are sent as counts, true as 1 and false as 0, so every entry fits the int Count
        // field of Achievements.
        gameOverStats.totalAchievements[7].Count = (GameConstants.Achievements.FirstKatana)? 1 : 0;

        gameOverStats.totalAchievements[8].ID = "FirstHelmet";
        gameOverStats.totalAchievements[8].Count = (GameConstants.Achievements.FirstHelmet) ? 1 : 0;

        gameOverStats.totalAchievements[9].ID = "FirstBlood";
        gameOverStats.totalAchievements[9].Count = (GameConstants.Achievements.FirstBlood) ? 1 : 0;

        gameOverStats.totalAchievements[10].ID = "FirstDestroy";
        gameOverStats.totalAchievements[10].Count = (GameConstants.Achievements.FirstDestroy) ? 1 : 0;

        gameOverStats.totalAchievements[11].ID = "TutorialFinished";
        gameOverStats.totalAchievements[11].Count = (GameConstants.Achievements.TutorialFinished) ? 1 : 0;

        gameOverStats.totalAchievements[12].ID = "BuyNinja";
        gameOverStats.totalAchievements[12].Count = (GameConstants.Achievements.BuyNinja) ? 1 : 0;

        gameOverStats.totalAchievements[13].ID = "BuyBuilder";
        gameOverStats.totalAchievements[13].Count = (GameConstants.Achievements.BuyBuilder) ? 1 : 0;

        gameOverStats.totalAchievements[14].ID = "SuperPlayer";
        gameOverStats.totalAchievements[14].Count = (GameConstants.Achievements.SuperPlayer) ? 1 : 0;

        /*
         * send only game achievements
         */
        count = 15;
        // Holds per-game values from OneGameStatistics rather than the lifetime totals above. Some
        // IDs appear in both arrays, so the array, not the ID, tells them apart.
        gameOverStats.gameAchievements = new StatisticsJSON.Achievements[count];
        for (int i = 0; i < count; i++)
        {
            gameOverStats.gameAchievements[i] = new StatisticsJSON.Achievements();
        }

        gameOverStats.gameAchievements[0].ID = "Floor";
        // The reported floor is one less than MaxFloor, e.g. MaxFloor 7 sends 6; Log uses the same
        // offset.
        gameOverStats.gameAchievements[0].Count = GameConstants.MaxFloor - 1;

        gameOverStats.gameAchievements[1].ID = "Money";
        gameOverStats.gameAchievements[1].Count = GameConstants.OneGameStatistics.Money;

        gameOverStats.gameAchievements[2].ID = "Score";
        gameOverStats.gameAchievements[2].Count = GameConstants.Score;

        gameOverStats.gameAchievements[3].ID = "GameTime";
        // The int cast drops the fraction, e.g. 93.8 becomes 93.
        gameOverStats.gameAchievements[3].Count = (int)GameConstants.OneGameStatistics.GameTime;

        gameOverStats.gameAchievements[4].ID = "KatanasCntr";
        gameOverStats.gameAchievements[4].Count = GameConstants.OneGameStatistics.KatanasCntr;

        gameOverStats.gameAchievements[5].ID = "HelmetCntr";
        gameOverStats.gameAchievements[5].Count = GameConstants.OneGameStatistics.HelmetCntr;

        gameOverStats.gameAchievements[6].ID = "MoneyBoxCntr";
        gameOverStats.gameAchievements[6].Count = GameConstants.OneGameStatistics.MoneyBoxCntr;

        gameOverStats.gameAchievements[7].ID = "SurpriseBoxCntr";
        gameOverStats.gameAchievements[7].Count = GameConstants.OneGameStatistics.SurpriseBoxCntr;

        gameOverStats.gameAchievements[8].ID = "ManCntr";
        gameOverStats.gameAchievements[8].Count = GameConstants.OneGameStatistics.ManCntr;

        gameOverStats.gameAchievements[9].ID = "TitsCntr";
        gameOverStats.gameAchievements[9].Count = GameConstants.OneGameStatistics.TitsCntr;

        gameOverStats.gameAchievements[10].ID = "CatCntr";
        gameOverStats.gameAchievements[10].Count = GameConstants.OneGameStatistics.CatCntr;

        gameOverStats.gameAchievements[11].ID = "BrickCntr";
        gameOverStats.gameAchievements[11].Count = GameConstants.OneGameStatistics.BrickCntr;

        gameOverStats.gameAchievements[12].ID = "BottleCntr";
        gameOverStats.gameAchievements[12].Count = GameConstants.OneGameStatistics.BottleCntr;

        gameOverStats.gameAchievements[13].ID = "WFPotCntr";
        gameOverStats.gameAchievements[13].Count = GameConstants.OneGameStatistics.WFPotCntr;

        gameOverStats.gameAchievements[14].ID = "Battery";
        // The battery level is read when this JSON is built, not during play.
        gameOverStats.gameAchievements[14].Count = Utils.GetBatteryLevel();

        string jsonStats = string.Empty;
        // Only serialisation is guarded. An exception while filling the fields above, such as a
        // NullReferenceException from a null GameConstants.Player, leaves this method.
        try
        {
            jsonStats = JsonUtility.ToJson(gameOverStats);
        }
        catch
        {
        }
        return jsonStats;
    }

    /// <summary>
    /// get unique device key
    /// </summary>
    public static string GetAppUIID()
    {
        // This is the same key AppStartJson checks to detect a first run.
        string keyUUID = SPlayerPrefs.GetString("AppUIID", string.Empty);
        if (string.IsNullOrEmpty(keyUUID))
        {
            // A GUID without hyphens is 32 hex characters. It is saved at once, so later calls and
            // later launches return the same value.
            keyUUID = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
            SPlayerPrefs.SetString("AppUIID", keyUUID);
            SPlayerPrefs.Save();
        }
        return keyUUID;
    }

    public static string GetAndroidVersion()
    {
        // Keeps the text before the first '/' and trims trailing spaces, e.g. "OS 10 / API-29"
        // gives "OS 10"; with no '/', the whole string is returned.
        string[] version = SystemInfo.operatingSystem.Split('/');
        return version[0].TrimEnd(' '); 
    }

    public static string GetDeviceName()
    {
        return SystemInfo.deviceModel;
    }

    public static string GetGraphicsDeviceName()
    {
        return SystemInfo.graphicsDeviceName;
    }

    public static int GetGraphicsMemorySize()
    {
        return SystemInfo.graphicsMemorySize;
    }

    public static int GetSystemMemorySize()
    {
        return SystemInfo.systemMemorySize;
    }

    public static string GetProcessorProperties()
    {
        // Packs processor type, core count and frequency into one string, e.g. "Name: X; Count: 8,
        // Frequency: 2000 mHz".
        return string.Format("Name: {0}; Count: {1}, Frequency: {2} mHz", SystemInfo.processorType, SystemInfo.processorCount, SystemInfo.processorFrequency);
    }

    public static string GetAppVersion()
    {
        return Application.version;
    }

    public static string GetResolution()
    {
        // Current screen size in pixels, width first, e.g. "1080x1920".
        return string.Format("{0}x{1}", Screen.width, Screen.height);
    }

    public static string GetLanguage()
    {
        return Application.systemLanguage.ToString();
    }

    public static string GetDateTime()
    {
        // UTC time with a 12-hour clock, an AM/PM marker and no seconds, e.g. 14:05 UTC is written
        // as "2:05 PM" after the date.
        return System.DateTime.UtcNow.ToString("yyyy-MM-dd h:mm tt");
    }

    public static int GetTimeZone()
    {
        // Local offset from UTC in whole hours; the int cast truncates, so +5:30 gives 5 and -3:30
        // gives -3.
        return (int)System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now).TotalHours;
    }

    public static void GetReffererId()
    {
        // Any failure, such as running off Android or the activity lacking that method, is
        // swallowed, and InstallReferrer keeps its previous value.
        try
        {
            // Reaches the current Android activity through Unity's JNI bridge and calls a Java
            // method named GetReffererId on it. The result is stored for AppStartJson to send.
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            GameConstants.InstallReferrer = currentActivity.Call<string>("GetReffererId");
        }
        catch
        {
            //no plugins
        }
    }

}
