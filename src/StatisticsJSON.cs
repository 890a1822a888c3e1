/// <summary>
/// Plain data classes marked Serializable so Unity's JsonUtility can turn them into JSON; their
/// public field names become the JSON keys, so renaming a field changes the payload. GameStatistics
/// fills StartAppStats and GameOverStats, and GameOverStats carries two arrays of Achievements ID
/// and Count pairs.
/// </summary>
public static class StatisticsJSON
{
    [System.Serializable]
    public class StartAppStats
    {
        public string UUID;
        public string DeviceName;
        public string InstallReferrer;
        public string AndroidVersion;
        public string Processor;
        public int MemoySizeMB;
        public string Resolution;
        public string Language;
        public string DateTime;
        public int TimeZone;
        public string GraphicsDeviceName;
        public int GraphicsMemorySizeMB;
        public string AppVersion;
        public string[] InstalledApps;
    }

    [System.Serializable]
    public class Achievements
    {
        public string ID;
        public int Count;
    }

    [System.Serializable]
    public class GameOverStats
    {
        public string UUID;
        public string GameUUID;
        public string DateTime;
        public int TimeZone;
        public string WasKilledBy;
        public string PlayerID;
        /// <summary>
        /// Holds lifetime totals; gameAchievements below holds values for the current game only.
        /// </summary>
        public Achievements[] totalAchievements;
        public Achievements[] gameAchievements;
    }

    [System.Serializable]
    public class NickNameStats
    {
        public string UUID;
        public string NickName;
    }

    [System.Serializable]
    public class TutorialStats
    {
        public string UUID;
        public int Result;
        public int Step;
        public int Seconds;
        public int Deaths;
    }

    [System.Serializable]
    public class AdsStats
    {
        public string UUID;
        public string Network;
        public string Type;
        public string Placement;
    }
}
