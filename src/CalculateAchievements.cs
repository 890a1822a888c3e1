/*
 * Keeps the achievement list in a lazily loaded static cache and turns game counters into
 * achievement progress and shared skill bonuses. The list comes from an encrypted save file or,
 * when none exists, from a bundled JSON resource that is then recounted from GameConstants.
 * Calculate with no ID rebuilds the completed images, and Calculate with an ID advances one
 * counter and unlocks any threshold it reaches. Unlocked thresholds stay Completed but not
 * Finished until the active-achievement methods hand them out one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CalculateAchievements {

    /// <summary>
    /// This is null until the first read. GetAchievements and Calculate load it on demand, but the
    /// active-achievement methods expect it to be loaded already.
    /// </summary>
    static JsonClasses.Achievements achievementsList;

    /// <summary>
    /// Holds images of thresholds unlocked by counted Calculate calls. It is cleared only by a full
    /// recount, so it gathers across calls until then.
    /// </summary>
    public static List<string> newAchievements = new List<string>();
    /// <summary>
    /// Holds the distinct images of every completed threshold, rebuilt on each full recount.
    /// </summary>
    public static List<string> completedAchievements = new List<string>();

    public static JsonClasses.Achievements GetAchievements(){
        
        if (achievementsList == null)
        {
            ReadAchievementsData();
        }
        return achievementsList;
    }

    public static void Save()
    {
        // Loaded first, so a save before any recount keeps the achievements instead of an empty file.
        string json = JsonUtility.ToJson(GetAchievements());
        string path = GetAchievementsPath();
        System.IO.File.WriteAllText(path, SPlayerPrefs.encrypt(json));
    }

    static string GetAchievementsPath()
    {
        // On Android the file goes under the app's persistent data folder. Other platforms use a
        // path relative to the working directory.
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.persistentDataPath + "//Achievements.data";
        }
        else
        {
            return "Achievements.data";
        }
    }

    static void ReadAchievementsData()
    {
        string path = GetAchievementsPath();
        // A saved file takes priority over the bundled defaults. Skill bonuses are recounted only
        // on the default path.
        if (System.IO.File.Exists(path))
        {
            string decoded = SPlayerPrefs.decrypt(System.IO.File.ReadAllText(path));
            achievementsList = JsonUtility.FromJson<JsonClasses.Achievements>(decoded);
        }
        else
        {
            TextAsset asset = Resources.Load<TextAsset>("JsonData/Achievements");
            achievementsList = JsonUtility.FromJson<JsonClasses.Achievements>(asset.text);
            UpdateAchievements();
        }

        if (achievementsList == null)
        {
            Utils.LOG_ERROR("Achievements data is empty");
        }
    }

    static void UpdateAchievements()
    {
        // This is cleared first because every threshold that is met below adds to it again.
        GameConstants.AchievementSkills.Clear();
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            // One-param achievements are first-time flags. When the flag is set, Quantity jumps
            // straight to the threshold so the loop below completes it.
            if (achievement.Params.Length == 1) {
                // Because && binds tighter than ||, the last group still tests Ninja and Builder
                // each with its own flag.
                if ((achievement.ID.Equals("Katana") && GameConstants.Achievements.FirstKatana) ||
                    (achievement.ID.Equals("Helmet") && GameConstants.Achievements.FirstHelmet) ||
                    (achievement.ID.Equals("Blood") && GameConstants.Achievements.FirstBlood) ||
                    (achievement.ID.Equals("Destroy") && GameConstants.Achievements.FirstDestroy) ||
                    (achievement.ID.Equals("Tutorial") && GameConstants.Achievements.TutorialFinished) ||
                    (achievement.ID.Equals("Ninja") && GameConstants.Achievements.BuyNinja || achievement.ID.Equals("Builder") && GameConstants.Achievements.BuyBuilder)
                )
                {
                    achievement.Quantity = achievement.Params[0].Count;
                }
            }
            else
            {
                // Multi-param achievements take Quantity from the matching counter. IDs with no
                // counter here keep the Quantity read from the JSON.
                if (achievement.ID.Equals("Deads"))
                {
                    achievement.Quantity = GameConstants.Achievements.DeadCntr;
                }
                if (achievement.ID.Equals("Man"))
                {
                    achievement.Quantity = GameConstants.Achievements.ManCntr;
                }
                if (achievement.ID.Equals("Tits"))
                {
                    achievement.Quantity = GameConstants.Achievements.TitsCntr;
                }
                if (achievement.ID.Equals("Cat"))
                {
                    achievement.Quantity = GameConstants.Achievements.CatCntr;
                }
                if (achievement.ID.Equals("Brick"))
                {
                    achievement.Quantity = GameConstants.Achievements.BrickCntr;
                }
                if (achievement.ID.Equals("Bottle"))
                {
                    achievement.Quantity = GameConstants.Achievements.BottleCntr;
                }
                if (achievement.ID.Equals("WFPot"))
                {
                    achievement.Quantity = GameConstants.Achievements.WFPotCntr;
                }
            }
            // Each threshold that is reached is marked both Completed and Finished, so none are
            // queued as active. Each one also adds 10% to money and score multipliers, plus one
            // katana slot and one helmet slot. E.g. ManCntr 12 with thresholds 5, 10, 20 unlocks
            // two and adds 0.2 to each multiplier.
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Quantity >= achievement.Params[i].Count)
                {
                    achievement.Params[i].Completed = true;
                    achievement.Params[i].Finished = true;
                    GameConstants.AchievementSkills.Money_Mult += 0.1f; //10%
                    GameConstants.AchievementSkills.Score_Mult += 0.1f; //10%
                    GameConstants.AchievementSkills.Katana_Slot_Inc++;  //1
                    GameConstants.AchievementSkills.Helmet_Slot_Inc++;  //1
                }
            }
                
        }
        
    }

    public static void Calculate(string ID = "")
    {
        // An empty ID means a full recount. A non-empty ID means one counted event.
        if (string.IsNullOrEmpty(ID))
        {
            newAchievements.Clear();
            completedAchievements.Clear();
        }
        if (achievementsList == null)
        {
            ReadAchievementsData();
        }
        int allCount = 0;
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            // The recount only marks Completed and records images. It grants no bonuses and leaves
            // Finished untouched.
            if (string.IsNullOrEmpty(ID))
            {
                if (achievement.Params.Length == 1)
                {
                    if ((achievement.ID.Equals("Katana") && GameConstants.Achievements.FirstKatana) ||
                        (achievement.ID.Equals("Helmet") && GameConstants.Achievements.FirstHelmet) ||
                        (achievement.ID.Equals("Blood") && GameConstants.Achievements.FirstBlood) ||
                        (achievement.ID.Equals("Destroy") && GameConstants.Achievements.FirstDestroy) ||
                        (achievement.ID.Equals("Tutorial") && GameConstants.Achievements.TutorialFinished) ||
                        (achievement.ID.Equals("Ninja") && GameConstants.Achievements.BuyNinja || achievement.ID.Equals("Builder") && GameConstants.Achievements.BuyBuilder) 
                    ) {
                        if (!completedAchievements.Contains(achievement.Params[0].Image))
                        {
                            completedAchievements.Add(achievement.Params[0].Image);
                        }
                        achievement.Params[0].Completed = true;
                    }
                    allCount++;
                }
                else
                {
                    allCount += achievement.Params.Length;
                    for (int i = 0; i < achievement.Params.Length; i++)
                    {
                        if (achievement.Params[i].Count <= achievement.Quantity)
                        {
                            if (!completedAchievements.Contains(achievement.Params[i].Image))
                            {
                                completedAchievements.Add(achievement.Params[i].Image);
                            }

                            achievement.Params[i].Completed = true;
                        }
                    }
                }
            }

            if (achievement.ID.Equals(ID))
            {
                //Досягнення - лічильник
                achievement.Quantity++;
                for (int i = 0; i < achievement.Params.Length; i++)
                {
                    // An unlock needs Quantity to equal Count exactly. Quantity grows by one per
                    // call, so each threshold is crossed once, and the Completed test blocks
                    // repeats. E.g. with thresholds 5 and 10, the fifth call unlocks the first and
                    // the tenth the second.
                    if (achievement.Params[i].Count == achievement.Quantity && !achievement.Params[i].Completed)
                    {
                        achievement.Params[i].Completed = true;
                        GameConstants.AchievementSkills.Money_Mult += 0.1f; //10%
                        GameConstants.AchievementSkills.Score_Mult += 0.1f; //10%
                        GameConstants.AchievementSkills.Katana_Slot_Inc++;  //1
                        GameConstants.AchievementSkills.Helmet_Slot_Inc++;  //1
                        // The effect shows only for an image not already recorded since the last
                        // full recount.
                        if (!newAchievements.Contains(achievement.Params[i].Image)) {
                            newAchievements.Add(achievement.Params[i].Image);
                            ShowAchievementEffect(achievement.Params[i].Image);
                        }
                    }
                }
            }
        }

        // This can only trigger on a full recount, since allCount stays 0 otherwise. When distinct
        // completed images number one less than all thresholds, the last param of the last
        // achievement is set Finished. E.g. 30 thresholds with 29 completed images.
        if (completedAchievements.Count + 1 == allCount)
        {
            achievementsList.achievementsList[achievementsList.achievementsList.Length - 1].Params[achievementsList.achievementsList[achievementsList.achievementsList.Length - 1].Params.Length - 1].Finished = true;
        }
    }

    /// <summary>
    /// Counts thresholds that are unlocked but not yet handed out, meaning Completed and not
    /// Finished.
    /// </summary>
    public static int GetActiveAchievementCount()
    {
        int result = 0;
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    result++;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first achievement in list order that holds such a threshold, or null when none
    /// is pending.
    /// </summary>
    public static JsonClasses.AchievementParams GetActiveAchievement()
    {
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    return achievement;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Finishes only the first pending threshold, in the same order GetActiveAchievement scans, so
    /// alternating the two works through the queue one at a time.
    /// </summary>
    public static void CompleteActiveAchievement()
    {
        foreach (JsonClasses.AchievementParams achievement in achievementsList.achievementsList)
        {
            for (int i = 0; i < achievement.Params.Length; i++)
            {
                if (achievement.Params[i].Completed && !achievement.Params[i].Finished)
                {
                    achievement.Params[i].Finished = true;
                    return;
                }
            }
        }
    }

    static void ShowAchievementEffect(string imagePath) {
        // This is skipped when no GameUI exists, so counting still works in scenes without it.
        if (GameUI.Instance != null) {
            GameUI.Instance.ShowAchievementEffect(imagePath);
        }
    }
}
