/*
 * Appends one line of cumulative player statistics to a text file in Unity's persistent data
 * folder each time WriteLog is called. The line combines GameConstants counters, the current and
 * best score and floor, item counts against their slots, and the battery level. It is added after
 * whatever the file already holds.
 */
using System.IO;
using System;
using UnityEngine;

/// <summary>
/// logging to files
/// </summary>
public static class Log
{
    /// <summary>
    /// one instance text log
    /// </summary>
    public static void WriteLog()
    {
        string path = Application.persistentDataPath + "//FentaVo_Log.txt";

        // Katana and Helmet show count over capacity, where capacity adds the achievement bonus,
        // e.g. 2 katanas with slot 3 and increment 1 prints "Katana: 2/4". Floor uses MaxFloor -
        // 1, as in the game-over JSON.
        string text = "AppStart: " + GameConstants.Statistics.AppStartCntr.ToString() +
            "; TotalGames: " + GameConstants.Statistics.GamesCntr.ToString() +
            "; TotalGameTime: " + GameConstants.Statistics.GameTime.ToString() +
            "; Avg.Time " + (GameConstants.Statistics.GameTime / GameConstants.Statistics.GamesCntr).ToString() + 
            "; PlayerIndex: " + GameConstants.ActivePlayer.ToString() +
            "; Score: " + GameConstants.Score.ToString() +
            "; Best Score: " + GameConstants.BestScore +
            "; Floor: " + (GameConstants.MaxFloor - 1).ToString() +
            "; Best Floor: " + GameConstants.BestFloor +
            "; Money = " + GameConstants.Money.ToString() +
            "; Katana: " + GameConstants.Katana + "/" + (GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc).ToString() +
            "; Helmet: " + GameConstants.Helmet + "/" + (GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc).ToString() +
            "; ManCntr: " + GameConstants.Achievements.ManCntr.ToString() +
            "; TitsCntr: " + GameConstants.Achievements.TitsCntr.ToString() +
            "; CatCntr: " + GameConstants.Achievements.CatCntr.ToString() +
            "; BrickCntr: " + GameConstants.Achievements.BrickCntr.ToString() +
            "; BottleCntr: " + GameConstants.Achievements.BottleCntr.ToString() +
            "; WFPotCntr: " + GameConstants.Achievements.WFPotCntr.ToString() +

            "; DeadCntr: " + GameConstants.Achievements.DeadCntr.ToString() +
            "; Avg. floors: " + (GameConstants.Achievements.DeadCntr / GameConstants.Statistics.GamesCntr).ToString() +

            "; BatteryLevel: " + Utils.GetBatteryLevel().ToString() + " GameGUID: " + System.Guid.NewGuid().ToString() + Environment.NewLine;

        // Runs first because File.ReadAllText throws FileNotFoundException when the file is
        // missing.
        Utils.CreateFile(path);

        // The whole content is read, extended and written back, so earlier lines are kept and the
        // new line lands at the end.
        string previousText = File.ReadAllText(path);
        previousText += text;
        File.WriteAllText(path, previousText); //write
    }
}
