using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using FentaVo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu: start (job 1), characters (2), daily gift (3), nickname (4), navigation (5).</summary>
public class MainMenuTests
{
    /// <summary>
    /// Path prefix of the main menu screen's objects, joined with child names to form the paths
    /// that Click and ReadScreen use.
    /// </summary>
    internal const string Menu = "MainMenu/Canvas/MainMenuScreen/";

    /// <summary>The requests of one name that reached the statistics server stand-in.</summary>
    internal static string[] Sent(StandInPlayer player, string request)
    {
        string file = Path.Combine(player.DataFolder, "StatisticsServer.log");
        // Log lines are a request name, a space, then the JSON body, so matching the name plus a
        // space excludes longer names that begin with it. If nothing was sent yet, there is no
        // file, and the result is an empty array rather than an exception.
        return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.StartsWith(request + " ")).ToArray() : new string[0];
    }

    [Fact]
    public void FirstStartFillsTheBarWithTheLastPictureAsksTheNameAndSendsTheDevice()
    {
        StandInPlayer player = Harness.NewGame();
        GameObject loading = EngineLoop.FindPath("MainMenu/Canvas/LoadingScreen");
        Slider bar = loading.transform.Find("LoadingSlider").GetComponent<Slider>();
        // Cleared so that pictures loaded by an earlier test in this process can't count as
        // already loaded.
        GameConstants.Interior.interiorsClosed = null;
        int frames = 0;
        do
        {
            player.Wait(StandInPlayer.FrameTime);
            Sprite[] closed = GameConstants.Interior.interiorsClosed;
            // Checked on every frame: the bar reads full exactly when the last closed-interior
            // picture exists, never before it. The loop stops when the loading screen hides or
            // after 600 frames.
            Assert.Equal(closed != null && closed[closed.Length - 1] != null, bar.value == bar.maxValue);
        } while (loading.activeSelf && ++frames < 600);
        Assert.Equal(90, bar.value);
        Assert.All(GameConstants.Interior.interiorsOpen_Chunk, Assert.NotNull);
        // The capture cameras let go of the render textures they were given.
        Assert.Null(EngineLoop.FindPath("FullCamera").GetComponent<Camera>().targetTexture);
        Assert.Null(EngineLoop.FindPath("ChunkCamera").GetComponent<Camera>().targetTexture);

        // On a first start, the nickname window is shown with an empty input.
        Assert.Contains("MainMenu/Canvas/NickNameWindow/Name [input \"\"]", player.ReadScreen());
        // A new game sends AppStart exactly once.
        string appStart = Assert.Single(Sent(player, "AppStart"));
        JsonElement stats = JsonDocument.Parse(appStart.Substring("AppStart ".Length)).RootElement;
        foreach (string field in new[] { "DeviceName", "AppVersion", "AndroidVersion", "Processor", "Resolution", "GraphicsDeviceName" })
            Assert.NotEqual("", stats.GetProperty(field).GetString());
        Assert.True(stats.GetProperty("MemoySizeMB").GetInt32() > 0);
    }

    [Fact]
    public void SavedProgressIsShownAfterARestartAndTheStartUpObjectStaysOne()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        GameConstants.Money = 2500;
        GameConstants.AlienBlood = 7;
        GameConstants.isKatanaEnabled = true;
        GameConstants.Katana = 1;
        GameConstants.KatanaSlot = 2;
        // The values are set directly and then saved, so after the restart only the save can bring
        // them back.
        SaveLoadData.SaveData();

        player = Harness.Restart(player.DataFolder);
        player.Wait(3);
        string screen = player.ReadScreen();
        // Money is shown with a thousands separator: 2500 reads "$ 2,500".
        Assert.Contains(Menu + "Money/Value: \"$ 2,500\"", screen);
        Assert.Contains(Menu + "AlienBlood/Value: \"7\"", screen);
        // The katana reads count/slots: Katana 1 with KatanaSlot 2 gives "1/2".
        Assert.Contains(Menu + "Katana/Value: \"1/2\"", screen);
        // The helmet was never enabled, so no helmet entry is shown.
        Assert.DoesNotContain(Menu + "Helmet", screen);

        // Taken before the Settings round trip, so the checks below can prove that reloading
        // MainMenu reuses this start-up object instead of adding a second one.
        InitializeTTT startUp = InitializeTTT.Instance;
        player.Click(Menu + "Settings");
        player.Wait(0.5f);
        Assert.Equal("Settings", EngineLoop.ActiveScene);
        player.Click("Settings/Close");
        player.Wait(0.5f);
        Assert.Equal("MainMenu", EngineLoop.ActiveScene);
        Assert.Single(EngineLoop.AllObjects(), go => go.GetComponent<InitializeTTT>() != null);
        Assert.Same(startUp, InitializeTTT.Instance);
        Assert.Contains(Menu + "Money/Value: \"$ 2,500\"", player.ReadScreen());
        // The log lives in the reused folder and holds one AppStart per start: the new game plus
        // the restart. Changing scenes sends none.
        Assert.Equal(2, Sent(player, "AppStart").Length);
    }

    [Fact]
    public void ACharacterIsBoughtOnceWhenAffordableAndKeptWithItsMusic()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        GameConstants.Money = 4000;
        GameConstants.Tutorial.isComplete = true;
        JsonClasses.Challenge spend = GameConstants.Challenges.AllChallenges[2].First(c => c.ID == 6);
        spend.Active = true;
        // The spend challenge (ID 6 of group 2) is activated in place of group 2's current active
        // challenge, so the purchase below counts toward it. The scene reload then shows these
        // values.
        GameConstants.Challenges.ActiveChallenges[GameConstants.Challenges.ActiveChallenges.FindIndex(c => c.Group == 2)] = spend;
        SceneManager.LoadScene("MainMenu");
        player.Wait(0.5f);

        player.Click(Menu + "Players/Builder");
        // The Builder costs more than 4000, so the popup appears and neither money nor the active
        // character changes.
        Assert.Contains("PopupOkWindow(Clone)/Text: \"Not enough coins to buy this character.", player.ReadScreen());
        Assert.Equal(4000, GameConstants.Money);
        Assert.False(GameConstants.isBuilderOrdered);
        Assert.Equal(0, GameConstants.ActivePlayer);
        player.Click("PopupOkWindow(Clone)/OK");

        player.Click(Menu + "Players/Ninja");
        // Two taps charge only once: money drops from 4000 to 1000, a price of 3000. The same 3000
        // is collected by the spend challenge, which completes.
        player.Click(Menu + "Players/Ninja");
        player.Wait(0.2f);
        Assert.Equal(1000, GameConstants.Money);
        Assert.True(GameConstants.isNinjaOrdered);
        Assert.True(GameConstants.Achievements.BuyNinja);
        Assert.Equal(3000, spend.Collected);
        Assert.True(spend.Completed);
        string screen = player.ReadScreen();
        Assert.Contains(Menu + "Money/Value: \"$ 1,000\"", screen);
        Assert.DoesNotContain(Menu + "Players/Ninja/Price", screen);
        Assert.Equal("Ninja", GameConstants.backgroundMusic.clip.name);

        player = Harness.Restart(player.DataFolder);
        player.Wait(3);
        // The bought character stays active after the restart, as index 1 with ID "Ninja", and its
        // music plays again.
        Assert.Equal(1, GameConstants.ActivePlayer);
        Assert.Equal("Ninja", GameConstants.Player.ID);
        Assert.True(GameConstants.isNinjaOrdered);
        Assert.Equal("Ninja", GameConstants.backgroundMusic.clip.name);
        Assert.Contains(Menu + "Money/Value: \"$ 1,000\"", player.ReadScreen());
    }

    [Fact]
    public void TheDailyGiftPaysTurnsIntoAClockAndStartsOverAfterClearingTheData()
    {
        StandInPlayer player = Harness.NewGame();
        // The first gift waits past DailyGifts' 6-second refresh for its claim.
        player.Wait(10);
        player.Click(Menu + "DailyGift/Box");
        Assert.Equal(1000, GameConstants.Money);
        string screen = player.ReadScreen();
        Assert.Contains(Menu + "Money/Value: \"$ 1,000\"", screen);
        // Once claimed, the box stops being clickable and a clock in HH:MM form takes its place.
        Assert.Contains(Menu + "DailyGift/Box [button, not interactable]", screen);
        Assert.Matches(Menu + @"DailyGift/Clock/Time: ""\d\d:\d\d""", screen);
        Assert.Contains("MainMenu/Canvas/GiftWindow/Text: \"You got 1,000!\"", screen);
        player.Click("MainMenu/Canvas/GiftWindow/Close");
        player.Click(Menu + "DailyGift/Clock");
        Assert.Matches(@"GiftWindow/Text: ""Next gift in \d+ h \d+ min""", player.ReadScreen());
        player.Click("MainMenu/Canvas/GiftWindow/Close");

        // Clearing the data starts the gifts over; a day later the gift is the first one.
        player.Click(Menu + "Settings");
        player.Wait(0.5f);
        player.Click("Settings/ClearData");
        // LastGiftTime is stored in DateTime.ToBinary form; setting it to yesterday makes the gift
        // due when the menu reloads.
        SPlayerPrefs.SetString("LastGiftTime", DateTime.Today.AddDays(-1).ToBinary().ToString());
        SceneManager.LoadScene("MainMenu");
        player.Wait(0.5f);
        Assert.Equal(0, GameConstants.Money);
        player.Click(Menu + "DailyGift/Box");
        Assert.Equal(1000, GameConstants.Money);
        // After clearing, the amount is the first gift's 1000 again, not a later day's.
        Assert.Equal(1000, GameConstants.DayGiftMoney);
    }

    [Fact]
    public void TheNicknameIsKeptSavedAndSentAndTipsFollowWhenOn()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        player.Type("MainMenu/Canvas/NickNameWindow/Name", "Ann");
        player.Click("MainMenu/Canvas/NickNameWindow/OK");
        Assert.Equal("Ann", GameConstants.Settings.Name);
        // Confirming removes the window, whereas after the restart it exists but is inactive.
        Assert.Null(EngineLoop.FindPath("MainMenu/Canvas/NickNameWindow"));
        Assert.True(EngineLoop.FindPath("MainMenu/Canvas/Tips").activeSelf);
        // The name goes to the server exactly once, inside the UpdateNickName body.
        Assert.Contains("\"NickName\":\"Ann\"", Assert.Single(Sent(player, "UpdateNickName")));
        // Tapping a character next reloads the save, which keeps the name.
        player.Click("MainMenu/Canvas/Tips/Close");
        player.Click(Menu + "Players/Climber");
        Assert.Equal("Ann", GameConstants.Settings.Name);

        player = Harness.Restart(player.DataFolder);
        player.Wait(3);
        Assert.Equal("Ann", GameConstants.Settings.Name);
        Assert.False(EngineLoop.FindPath("MainMenu/Canvas/NickNameWindow").activeSelf);
        Assert.True(EngineLoop.FindPath("MainMenu/Canvas/Tips").activeSelf);
    }

    [Fact]
    public void MenuButtonsOpenTheirScenesAndPopupsPlayAsksAboutTheTutorialAndEscapeQuits()
    {
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        // The buttons live on the main menu, so each check reloads it before the next click.
        Action back = () => { SceneManager.LoadScene("MainMenu"); player.Wait(0.5f); };
        foreach (string scene in new[] { "Shop", "Achievements", "Settings", "Challenge", "Leaderboard" })
        {
            player.Click(Menu + scene);
            player.Wait(0.2f);
            Assert.Equal(scene, EngineLoop.ActiveScene);
            back();
        }

        GameConstants.isEnergyEnabled = GameConstants.isKatanaEnabled = GameConstants.isHelmetEnabled = true;
        // UpdateData is needed so the menu picks up the newly enabled items. Each item then opens
        // a popup whose text starts with its name and a colon.
        MainMenu.Instance.UpdateData();
        foreach (string item in new[] { "Energy", "Katana", "Helmet" })
        {
            player.Click(Menu + item);
            Assert.Contains("PopupOkWindow(Clone)/Text: \"" + item + ":", player.ReadScreen());
            player.Click("PopupOkWindow(Clone)/OK");
        }

        // The tutorial is not complete yet, so Play first asks whether to start it.
        player.Click(Menu + "Play");
        player.Click("MainMenu/Canvas/StartTutorialWindow/Start");
        player.Wait(0.2f);
        Assert.Equal("Tutorial", EngineLoop.ActiveScene);
        back();
        player.Click(Menu + "Play");
        player.Click("MainMenu/Canvas/StartTutorialWindow/Skip");
        player.Wait(0.2f);
        Assert.Equal("Game", EngineLoop.ActiveScene);
        Assert.True(GameConstants.Tutorial.isComplete);
        // Skipping marks the tutorial complete and sends one UploadTutorialData.
        Assert.Single(Sent(player, "UploadTutorialData"));
        back();
        // With the tutorial complete, Play goes straight to the Game scene without asking.
        player.Click(Menu + "Play");
        player.Wait(0.2f);
        Assert.Equal("Game", EngineLoop.ActiveScene);
        back();

        Assert.False(player.HasQuit);
        // On the main menu, Escape quits the game.
        player.Key("Escape");
        Assert.True(player.HasQuit);
    }
}
