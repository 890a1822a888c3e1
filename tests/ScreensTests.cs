/*
 * Exercises the Shop, Challenge, Settings and Cheats screens for a new user starting on the main
 * menu, through the static helpers at the top. Start records the engine's error count before the
 * game starts, and Click compares against it before every press. So any script exception thrown
 * earlier fails the next click, and Open adds a half-second wait and then checks the loaded scene.
 * At, Text and Popups read what is on screen. The nested classes reuse these helpers for single
 * branches: locked and finished levels, paid store answers, owned items, shop-counted challenges
 * and merging an older challenge save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FentaVo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Shop (job 9), Challenge (job 10), Settings (job 12) and Cheats (job 13) screens, from the start.</summary>
public class ScreensTests
{
    /// <summary>
    /// Path prefixes for the menu buttons and for the money multiplier's shop row. The id is also
    /// the key its order count is stored under.
    /// </summary>
    const string Menu = "MainMenu/Canvas/MainMenuScreen/";
    const string Multiplier = "Shop/Items/com.quaravel.fentavo.moneymuliplier/";
    const string MultiplierId = "com.quaravel.fentavo.moneymuliplier";

    /// <summary>A new user past the loading screen, on the menu.</summary>
    internal static StandInPlayer Start()
    {
        errors = EngineLoop.ErrorCount;
        StandInPlayer player = Harness.NewGame();
        player.Wait(4);
        return player;
    }

    /// <summary>
    /// Shared by every caller of Start, including the nested classes; each Start overwrites it.
    /// </summary>
    static int errors;

    /// <summary>Presses a button or flips a toggle, after checking that no script has thrown so far.</summary>
    internal static void Click(StandInPlayer player, string path)
    {
        Assert.Equal(errors, EngineLoop.ErrorCount);
        Assert.Null(player.Click(path));
    }

    /// <summary>Presses a button that loads a screen, and gives the screen a moment to start.</summary>
    internal static void Open(StandInPlayer player, string path, string scene)
    {
        Click(player, path);
        // Half a second lets the new scene load and start up before its name is checked.
        player.Wait(0.5f);
        Assert.Equal(scene, EngineLoop.ActiveScene);
    }

    internal static GameObject At(string path)
    {
        GameObject go = EngineLoop.FindPath(path);
        // A path that exists but is inactive anywhere up its hierarchy counts as not shown.
        Assert.True(go != null && go.activeInHierarchy, "nothing shown at " + path);
        return go;
    }

    internal static string Text(string path) { return At(path).GetComponent<Text>().text; }

    internal static List<string> Popups()
    {
        // Collects the message text of each active PopupWindow that AllObjects returns. An empty
        // list means no popup is open.
        return EngineLoop.AllObjects().Select(go => go.GetComponent<PopupWindow>()).Where(w => w != null && w.gameObject.activeInHierarchy)
            .Select(w => w.text.text).ToList();
    }

    internal static StandInPlayer OpenShop(int money)
    {
        StandInPlayer player = Start();
        // Money is set before the Shop button is pressed, so the screen loads with this amount.
        GameConstants.Money = money;
        Open(player, Menu + "Shop", "Shop");
        return player;
    }

    [Fact]
    public void LevelledItemBoughtWithCoinsAfterConfirmation()
    {
        StandInPlayer player = OpenShop(600);
        // Worked case: 600 coins against a 500 price leaves 100 after the confirmed buy.
        Assert.Equal("$ 600", Text("Shop/Money"));
        Assert.Equal("500", Text(Multiplier + "BuyButton/Price"));

        Click(player, Multiplier + "BuyButton");
        Assert.Equal("Do you want to buy this?", Text("Shop/Confirmation/Text"));
        Assert.Equal("500", Text("Shop/Confirmation/Price"));
        // Pressing the buy button only opens the confirmation; no coins are taken until Ok.
        Assert.Equal(600, GameConstants.Money);

        Click(player, "Shop/Confirmation/Ok");
        Assert.False(EngineLoop.FindPath("Shop/Confirmation").activeSelf);
        Assert.Equal(100, GameConstants.Money);
        Assert.Equal("$ 100", Text("Shop/Money"));
        // The order count reads -1 when nothing was bought and 0 after the first level. After that
        // buy, the next level's price rises from 500 to 1500.
        Assert.Equal(0, SaveLoadData.LoadOrderCountData(MultiplierId));
        Assert.Equal(2, GameConstants.Shop.MoneyMultiplier2);
        // The bought level's image turns to a red of 129/255, while the next level keeps full red
        // 1.
        Assert.Equal(129f / 255f, At(Multiplier + "Levels/Level1").GetComponent<Image>().color.r, 3);
        Assert.Equal(1f, At(Multiplier + "Levels/Level2").GetComponent<Image>().color.r, 3);
        Assert.Equal("1500", Text(Multiplier + "BuyButton/Price"));
        Assert.Equal("x3", Text(Multiplier + "Count"));
    }

    [Fact]
    public void TooLittleMoneyShowsTheItemsErrorAndChangesNothing()
    {
        StandInPlayer player = OpenShop(300);
        Click(player, Multiplier + "BuyButton");
        // Too little money skips the confirmation and opens the item's own error popup instead.
        Assert.Equal(new[] { "Not enough coins!" }, Popups());
        Assert.False(EngineLoop.FindPath("Shop/Confirmation").activeSelf);
        Assert.Equal(300, GameConstants.Money);
        Assert.Equal(-1, SaveLoadData.LoadOrderCountData(MultiplierId));
        Assert.Equal("500", Text(Multiplier + "BuyButton/Price"));
        Click(player, "PopupOkWindow(Clone)/OK");
        Assert.Empty(Popups());
    }

    [Fact]
    public void RealMoneyItemGoesToTheStoreWhichAnswersUnpaid()
    {
        StandInPlayer player = OpenShop(0);
        Click(player, "Shop/Items/com.quaravel.fentavo.removeads/BuyButton");
        // With the store answering unpaid, the purchase is refused. Nothing is granted or counted,
        // and the price keeps its currency form.
        Assert.Equal(new[] { "The purchase did not go through. No money was charged." }, Popups());
        Assert.False(GameConstants.Shop.RemoveAds);
        Assert.Equal(-1, SaveLoadData.LoadOrderCountData("com.quaravel.fentavo.removeads"));
        Assert.Equal("$1.99", Text("Shop/Items/com.quaravel.fentavo.removeads/BuyButton/Price"));
    }

    [Fact]
    public void CompletedChallengeAnimatesOutIsReplacedAndTheLevelUpPays()
    {
        StandInPlayer player = Start();
        List<JsonClasses.Challenge> active = GameConstants.Challenges.ActiveChallenges;
        // Three challenges are active, so other is the next slot round; for example, done 2 gives
        // other 0. Panels are numbered from 1, hence done + 1.
        int done = active.FindIndex(c => c.ID == 4), other = (done + 1) % 3;
        active[done].Collected = 100; // "Collect 100 coins", counted in play
        foreach (JsonClasses.Challenge c in GameConstants.Challenges.AllChallenges[1].Where(c => c.ID == 2 || c.ID == 3))
            c.Completed = true; // 2500 points from earlier: with these 500 the level is 2
        // Kept to check the level-up reward below: exactly 1000 coins and 1 alien blood more.
        int money = GameConstants.Money, blood = GameConstants.AlienBlood;
        string panel = "Challenge/Panel" + (done + 1), otherText = active[other].Text;

        Open(player, Menu + "Challenge", "Challenge");
        Assert.Equal("Level 1", Text("Challenge/Level"));
        Assert.Equal("100/100", Text(panel + "/Progress"));
        // Right after opening, the completed challenge shows full progress and its checkmark is
        // scaled above 1.2.
        Assert.True(At(panel + "/Toggle/Background/Checkmark").transform.localScale.x > 1.2f, "its check pulses");
        // After 1.9 seconds, the completed panel has moved left past -100 while another panel
        // stays at x 0.
        player.Wait(1.9f);
        Assert.True(At(panel).transform.localPosition.x < -100, "the completed panel slides out");
        Assert.Equal(0f, At("Challenge/Panel" + (other + 1)).transform.localPosition.x);

        // Two more seconds bring the panel back to x 0 holding a new challenge, with formatted
        // text, zero progress and an unchecked toggle. The other slot keeps its challenge.
        player.Wait(2f);
        Assert.Equal(0f, At(panel).transform.localPosition.x);
        Assert.NotEqual(4, active[done].ID);
        Assert.Equal(otherText, active[other].Text);
        Assert.Equal(string.Format(LocalizationManager.GetLocalizedValue(active[done].Text), active[done].Quantity), Text(panel + "/Text"));
        Assert.Equal("0/" + active[done].Quantity, Text(panel + "/Progress"));
        Assert.False(At(panel + "/Toggle").GetComponent<Toggle>().isOn);
        // The level changes only after the swap, and the level-up popup shows the same reward that
        // was added to the totals.
        Assert.Equal("Level 2", Text("Challenge/Level"));
        Assert.Equal("1000", Text("Challenge/LevelUpPopup/Money"));
        Assert.Equal("1", Text("Challenge/LevelUpPopup/AlienBlood"));
        Assert.Equal(money + 1000, GameConstants.Money);
        Assert.Equal(blood + 1, GameConstants.AlienBlood);

        string file = File.ReadAllText(Path.Combine(player.DataFolder, "Challenges.data"));
        // The saved challenge file hides its field names. Once decrypted, it lists challenge 4 as
        // completed and no longer active.
        Assert.DoesNotContain("challengeList", file);
        JsonClasses.Challenge saved = JsonUtility.FromJson<JsonClasses.Challenges>(SPlayerPrefs.decrypt(file)).challengeList.First(c => c.ID == 4);
        Assert.True(saved.Completed);
        Assert.False(saved.Active);
        Click(player, "Challenge/LevelUpPopup/Close");
        Assert.False(EngineLoop.FindPath("Challenge/LevelUpPopup").activeSelf);
    }

    [Fact]
    public void SettingsAreKeptLanguageSwitchesDataClearsAndDebugScreensOpen()
    {
        StandInPlayer player = Start();
        Open(player, Menu + "Settings", "Settings");
        // Music and Tips each get one click, and the restart below shows both as off. Type, like
        // Click, returns null when it went through.
        Click(player, "Settings/Music");
        Click(player, "Settings/Tips");
        Assert.Null(player.Type("Settings/Name", "Zed"));
        Click(player, "Settings/Language/Russian");
        // The language toggles change the lookup at once, without leaving the screen.
        Assert.Equal("Уровень ", LocalizationManager.GetLocalizedValue("Challenge_Level"));
        Click(player, "Settings/Language/English");
        Assert.Equal("Level ", LocalizationManager.GetLocalizedValue("Challenge_Level"));
        // Leaving Settings sends a record carrying the new nickname to the statistics file.
        Open(player, "Settings/Close", "MainMenu");
        string log = Path.Combine(player.DataFolder, StatisticsServer.FileName);
        Assert.Contains("\"NickName\":\"Zed\"", File.ReadAllText(log));

        // A restart on the same folder checks that the toggles, the language and the name were
        // saved.
        player = Harness.Restart(player.DataFolder);
        player.Wait(4);
        // Coins and an order count are set so that ClearData below has something to wipe.
        GameConstants.Money = 1234;
        SaveLoadData.SaveOrderCountData(MultiplierId, 2);
        Open(player, Menu + "Settings", "Settings");
        Assert.False(At("Settings/Music").GetComponent<Toggle>().isOn);
        Assert.False(At("Settings/Tips").GetComponent<Toggle>().isOn);
        Assert.True(At("Settings/Sfx").GetComponent<Toggle>().isOn);
        Assert.True(At("Settings/Language/English").GetComponent<Toggle>().isOn);
        Assert.Equal("Zed", At("Settings/Name").GetComponent<InputField>().text);

        Click(player, "Settings/Debug");
        player.Wait(0.3f); // the debug items show on the screen's next slow update
        string uiid = Text("Settings/DebugItems/UIID");
        int starts = File.ReadAllLines(log).Count(l => l.StartsWith("AppStart"));
        // Pressing NewUIID changes the shown id and sends exactly one more AppStart record.
        Click(player, "Settings/DebugItems/NewUIID");
        Assert.NotEqual(uiid, Text("Settings/DebugItems/UIID"));
        Assert.Equal(starts + 1, File.ReadAllLines(log).Count(l => l.StartsWith("AppStart")));

        Click(player, "Settings/ClearData");
        Assert.Equal(0, GameConstants.Money);
        Assert.Equal(-1, SaveLoadData.LoadOrderCountData(MultiplierId));
        // Clearing also puts the active challenges back to ids 1, 4 and 7.
        Assert.Equal(new[] { 1, 4, 7 }, GameConstants.Challenges.ActiveChallenges.Select(c => c.ID).OrderBy(i => i));

        Open(player, "Settings/DebugItems/Statistics", "Statistics");
    }

    [Fact]
    public void CheatsOpenFromSettingsAndEditsAreKept()
    {
        StandInPlayer player = Start();
        Open(player, Menu + "Settings", "Settings");
        Click(player, "Settings/Debug");
        player.Wait(0.3f);
        Open(player, "Settings/DebugItems/Cheats", "Cheats");
        // Row of the first cheat, the money counter.
        const string row = "Cheats/Content/CheatItem(Clone)/";
        Assert.Equal("Money", Text(row + "Description"));
        // Clear puts the cheats back and keeps the edited counters.
        Assert.Null(player.Type(row + "Count", "555"));
        Click(player, "Cheats/Clear");
        Assert.Equal("555", At(row + "Count").GetComponent<InputField>().text);
        Assert.Null(player.Type(row + "Count", "777"));
        // GodMode is switched on while 777 is only typed; leaving with Back applies both.
        Click(player, "Cheats/GodMode");
        Open(player, "Cheats/Back", "Settings");
        Assert.Equal(777, GameConstants.Money);
        Assert.Equal(777, SPlayerPrefs.GetInt("Money", 0)); // in the save that leaving took
        Assert.True(GameConstants.Cheats.GodMode);

        Open(player, "Settings/Close", "MainMenu");
        Assert.Equal("$ 777", Text(Menu + "Money/Value"));
        Open(player, Menu + "Settings", "Settings");
        Click(player, "Settings/Debug");
        player.Wait(0.3f);
        Open(player, "Settings/DebugItems/Cheats", "Cheats");
        Assert.Equal("777", At(row + "Count").GetComponent<InputField>().text);
        Assert.True(At("Cheats/GodMode").GetComponent<Toggle>().isOn);
        Assert.Null(player.Type(row + "Count", "888"));
        Open(player, "Cheats/Play", "Tutorial"); // a new user has not finished the tutorial
        // Starting play from the cheats also writes the last typed value, 888, to the prefs.
        Assert.Equal(888, SPlayerPrefs.GetInt("Money", 0));
    }

    /// <summary>The Shop and ShopItem branches the jobs rest on.</summary>
    public class ShopRules
    {
        [Fact]
        public void ALockedLevelShowsTheLevelItNeeds()
        {
            StandInPlayer player = Start();
            // An order count of 0 means the first level is owned, so the next level costs 1500 and
            // needs challenge level 2. The buy is refused before any confirmation, and the 5000
            // coins stay.
            SaveLoadData.SaveOrderCountData(MultiplierId, 0);
            GameConstants.Money = 5000;
            Open(player, Menu + "Shop", "Shop");
            Assert.Equal("1500", Text(Multiplier + "BuyButton/Price"));
            Click(player, Multiplier + "BuyButton");
            Assert.Equal(new[] { "Reach challenge level 2 to unlock this upgrade." }, Popups());
            Assert.False(EngineLoop.FindPath("Shop/Confirmation").activeSelf);
            Assert.Equal(5000, GameConstants.Money);
        }

        [Fact]
        public void AFinishedItemSaysSo()
        {
            StandInPlayer player = Start();
            // An order count of 4 marks the last level as bought. The price slot shows the
            // finished text, and pressing the button shows the same text in a popup.
            SaveLoadData.SaveOrderCountData(MultiplierId, 4);
            Open(player, Menu + "Shop", "Shop");
            Assert.Equal("Fully upgraded", Text(Multiplier + "BuyButton/Price"));
            Click(player, Multiplier + "BuyButton");
            Assert.Equal(new[] { "Fully upgraded" }, Popups());
        }

        [Fact]
        public void APaidStorePurchaseGrantsTheItem()
        {
            // The store answers paid only inside this try. The finally block restores the unpaid
            // answer that the other tests rely on.
            Store.AnswerPaid(true);
            try
            {
                StandInPlayer player = OpenShop(100);
                Click(player, "Shop/Coins/com.quaravel.fentavo.coins.pack1/BuyButton");
                Assert.Empty(Popups());
                // The coin pack adds 5000 to the 100 set above and is shown with a thousands
                // separator. No popup opens, and the order count becomes 0.
                Assert.Equal(5100, GameConstants.Money);
                Assert.Equal("$ 5,100", Text("Shop/Money"));
                Assert.Equal(0, SaveLoadData.LoadOrderCountData("com.quaravel.fentavo.coins.pack1"));
            }
            finally { Store.AnswerPaid(false); }
        }

        [Fact]
        public void AnOwnedDoublerIsNotSoldAgain()
        {
            StandInPlayer player = Start();
            // A MoneyMultiplier of 2 counts as owning the doubler, so its buy button only reports
            // that.
            GameConstants.Shop.MoneyMultiplier = 2;
            Open(player, Menu + "Shop", "Shop");
            Click(player, "Shop/AlienBlood/com.quaravel.fentavo.coinx2/BuyButton");
            Assert.Equal(new[] { "You already have this purchase." }, Popups());
        }
    }

    /// <summary>The ChallengeUtils branches the jobs rest on.</summary>
    public class ChallengeRules
    {
        [Fact]
        public void ABuyInTheShopCountsItsChallengeAndSaysSo()
        {
            StandInPlayer player = Start();
            GameConstants.Tutorial.isComplete = true;
            const string energy = "Shop/Items/com.quaravel.fentavo.lernenergyskill";
            // 2500 coins minus the skill's cost leaves 500, so the skill costs 2000.
            GameConstants.Money = 2500;
            Open(player, Menu + "Shop", "Shop");
            Click(player, energy + "/BuyButton");
            Click(player, "Shop/Confirmation/Ok");
            // Confirming the buy completes challenge 7 in the active list and announces it in a
            // popup.
            Assert.Contains("Learn the energy skill in the shop - completed!", Popups());
            Assert.True(GameConstants.Challenges.ActiveChallenges.First(c => c.ID == 7).Completed);
            Assert.Equal(500, GameConstants.Money);
            player.Wait(0.3f);
            Assert.Null(EngineLoop.FindPath(energy)); // a learned skill leaves the shop
        }

        [Fact]
        public void AnOlderSaveMergesWithTheNewerBuiltInListKeepingProgress()
        {
            StandInPlayer player = Start();
            // Progress 60 on challenge 4 is saved. Then the file is rewritten as version 0, asking
            // for 50.
            GameConstants.Challenges.ActiveChallenges.First(c => c.ID == 4).Collected = 60;
            ChallengeUtils.SaveChallenges();
            string file = Path.Combine(player.DataFolder, "Challenges.data");
            JsonClasses.Challenges old = JsonUtility.FromJson<JsonClasses.Challenges>(SPlayerPrefs.decrypt(File.ReadAllText(file)));
            old.Version = 0;
            old.challengeList.First(c => c.ID == 4).Quantity = 50; // what an older build asked
            File.WriteAllText(file, SPlayerPrefs.encrypt(JsonUtility.ToJson(old)));

            player = Harness.Restart(player.DataFolder);
            player.Wait(4);
            // After the restart, the merge keeps the saved Collected of 60 but takes Quantity 100
            // from the built-in list. The file is then saved again as version 1.
            JsonClasses.Challenge merged = GameConstants.Challenges.ActiveChallenges.First(c => c.ID == 4);
            Assert.Equal(60, merged.Collected);
            Assert.Equal(100, merged.Quantity);
            Assert.Equal(new[] { 1, 4, 7 }, GameConstants.Challenges.ActiveChallenges.Select(c => c.ID).OrderBy(i => i));
            Assert.Equal(1, JsonUtility.FromJson<JsonClasses.Challenges>(SPlayerPrefs.decrypt(File.ReadAllText(file))).Version);
        }
    }
}
