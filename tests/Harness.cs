using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game in the stand-in player on a fresh data folder, as a new user would.
/// </summary>
public static class Harness
{
    public static StandInPlayer NewGame()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        return Restart(folder);
    }

    /// <summary>Starts the player again on the same data folder, as after a restart of the phone.</summary>
    public static StandInPlayer Restart(string folder)
    {
        EngineLoop.Reset();
        // A new process starts with the game's static state unset.
        typeof(CalculateAchievements).GetField("achievementsList", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GameConstants.ResetGameData();
        GameConstants.isFirstInitialize = true;
        GameConstants.Challenges.Clear();
        StandInPlayer player = new StandInPlayer(folder);
        player.Start();
        return player;
    }
}
