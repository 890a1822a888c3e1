/*
 * Checks that progress survives a save and reload, and that the stored forms hide both keys and
 * values. Also checks how achievement tiers, statistics payloads and the text log behave. Each
 * test starts its own game through Harness.NewGame and reads the files in the player's data folder
 * directly. The achievement tests pin the bonus arithmetic: each reached tier adds 0.1 to the
 * money and score multipliers and 1 to each slot count, once. The statistics test reads the server
 * file's newest line for a request through Sent.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using FentaVo;
using UnityEngine;
using Xunit;

/// <summary>Saved progress (job 14), achievements (job 11), statistics and log (job 15).</summary>
public class ProgressTests
{
    [Fact]
    public void SavedProgressComesBackAndThePrefsAreEncrypted()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(1);
        GameConstants.Money = 4321;
        GameConstants.isKatanaEnabled = true;
        GameConstants.BestFloor = 17;
        SaveLoadData.SaveData();

        // Clearing the values before loading makes the asserts below check what LoadData brings
        // back, rather than what was set just above.
        GameConstants.ResetGameData();
        SaveLoadData.LoadData();

        Assert.Equal(4321, GameConstants.Money);
        Assert.True(GameConstants.isKatanaEnabled);
        Assert.Equal(17, GameConstants.BestFloor);
        string prefs = File.ReadAllText(Path.Combine(player.DataFolder, "PlayerPrefs.json"));
        // Neither the value nor the key names appear in the prefs file, so both are stored
        // encoded.
        Assert.DoesNotContain("4321", prefs);
        Assert.DoesNotContain("Money", prefs);
        Assert.DoesNotContain("BestFloor", prefs);
    }

    [Fact]
    public void AchievementTiersRiseAreShownAndAreSavedEncrypted()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        player.Click("MainMenu/Canvas/MainMenuScreen/Play");
        player.Click("MainMenu/Canvas/StartTutorialWindow/Skip");
        player.Wait(1);
        Assert.Equal("Game", EngineLoop.ActiveScene);

        // A death reaches the first Deads tier, which is shown and adds its bonuses once.
        PlayTests.Kill(player);
        JsonClasses.AchievementParams deads = CalculateAchievements.GetAchievements().achievementsList.First(a => a.ID == "Deads");
        Assert.True(deads.Params[0].Completed);
        Assert.False(deads.Params[1].Completed);
        Assert.NotNull(Object.FindObjectOfType<AchievementEffect>());
        // With one tier reached, the multipliers read 1.1 and the slot counts read 1. Three tiers
        // give 1.3 and 3 in the test below, so each tier adds 0.1 and 1.
        Assert.Equal(1.1f, GameConstants.AchievementSkills.Money_Mult, 3);
        Assert.Equal(1.1f, GameConstants.AchievementSkills.Score_Mult, 3);
        Assert.Equal(1, GameConstants.AchievementSkills.Katana_Slot_Inc);
        Assert.Equal(1, GameConstants.AchievementSkills.Helmet_Slot_Inc);
        // Game Over counts no second death.
        player.Wait(1);
        // Click returns null when the press went through. So Game Over was pressed, yet both
        // counters stay at 1.
        Assert.Null(player.Click("DeadUI/GameOver"));
        Assert.Equal(1, GameConstants.Achievements.DeadCntr);
        Assert.Equal(1, deads.Quantity);

        string saved = File.ReadAllText(Path.Combine(player.DataFolder, "Achievements.data"));
        Assert.DoesNotContain("Deads", saved);

        // Restarting on the same data folder reloads everything checked below from the saved
        // files.
        Harness.Restart(player.DataFolder).Wait(1);
        // The skipped tutorial stays complete after the restart.
        Assert.True(GameConstants.Tutorial.isComplete);
        deads = CalculateAchievements.GetAchievements().achievementsList.First(a => a.ID == "Deads");
        Assert.Equal(1, deads.Quantity);
        Assert.True(deads.Params[0].Completed);
        Assert.Equal(1, GameConstants.AchievementSkills.Katana_Slot_Inc);
    }

    [Fact]
    public void EachReachedTierAddsItsBonusesOnTheFirstCount()
    {
        Harness.NewGame();
        GameConstants.Achievements.DeadCntr = 10;
        GameConstants.Achievements.FirstKatana = true;

        // The tier check runs directly, with no play, against the counters set above.
        CalculateAchievements.Calculate(string.Empty);

        // Two Deads tiers (1 and 10) and the katana tier: three tiers.
        Assert.Equal(1.3f, GameConstants.AchievementSkills.Money_Mult, 3);
        Assert.Equal(1.3f, GameConstants.AchievementSkills.Score_Mult, 3);
        Assert.Equal(3, GameConstants.AchievementSkills.Katana_Slot_Inc);
        Assert.Equal(3, GameConstants.AchievementSkills.Helmet_Slot_Inc);
    }

    static JsonElement Sent(StandInPlayer player, string request)
    {
        // Takes the newest line for the request and drops the request name and its space. For
        // "AppStart {...}" that is Substring(9), leaving only the JSON. Last throws when no such
        // line exists.
        string line = File.ReadAllLines(Path.Combine(player.DataFolder, StatisticsServer.FileName)).Last(l => l.StartsWith(request + " "));
        return JsonDocument.Parse(line.Substring(request.Length + 1)).RootElement;
    }

    [Fact]
    public void StatisticsPayloadsCarryTheRightValuesAndTheLogAddsALineACall()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(1);
        // The AppStart record is already written within the first second and carries the app id
        // that GetAppUIID returns.
        JsonElement start = Sent(player, "AppStart");
        Assert.Equal(GameStatistics.GetAppUIID(), start.GetProperty("UUID").GetString());
        Assert.Equal(GameConstants.DefaultInstallReferrer, start.GetProperty("InstallReferrer").GetString());

        GameConstants.MaxFloor = 12;
        GameConstants.Score = 30;
        GameConstants.OneGameStatistics.Money = 55;
        GameConstants.WasKilledBy = "Man";
        // With MaxFloor at 12, the payload's first count is 11. That is the same value the log
        // line reports as "Floor: 11" below. The second and third counts carry this game's money
        // and score.
        JsonElement over = JsonDocument.Parse(GameStatistics.GameStatsJson()).RootElement;
        Assert.Equal("Man", over.GetProperty("WasKilledBy").GetString());
        Assert.Equal("Climber", over.GetProperty("PlayerID").GetString());
        JsonElement game = over.GetProperty("gameAchievements");
        Assert.Equal(11, game[0].GetProperty("Count").GetInt32());
        Assert.Equal(55, game[1].GetProperty("Count").GetInt32());
        Assert.Equal(30, game[2].GetProperty("Count").GetInt32());
        Assert.Equal(GameStatistics.GetGameUIID(), over.GetProperty("GameUUID").GetString());

        GameConstants.Statistics.GamesCntr = 1;
        Log.WriteLog();
        Log.WriteLog();
        string[] log = File.ReadAllLines(Path.Combine(player.DataFolder, "FentaVo_Log.txt"));
        // Each WriteLog call appends one line, and the file held none before these two.
        Assert.Equal(2, log.Length);
        Assert.Contains("Floor: 11", log[1]);
    }
}
