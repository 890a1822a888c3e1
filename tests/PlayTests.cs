using System.Collections.Generic;
using System.IO;
using System.Linq;
using FentaVo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A run (job 6), death and revival (job 7), the tutorial (job 8) and the rules of play.</summary>
public class PlayTests
{
    const float Frame = StandInPlayer.FrameTime;

    /// <summary>From the start: MainMenu, Play, skip the tutorial, the Game scene.</summary>
    static StandInPlayer StartRun(int seed)
    {
        Random.InitState(seed);
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        Assert.Null(player.Click("MainMenu/Canvas/MainMenuScreen/Play"));
        Assert.Null(player.Click("MainMenu/Canvas/StartTutorialWindow/Skip"));
        player.Wait(0.2f);
        Assert.Equal("Game", EngineLoop.ActiveScene);
        return player;
    }

    static Transform Hero { get { return Player.Instance.transform; } }

    static bool HeroLeft { get { return Hero.position.x < 0; } }

    /// <summary>The screen held, or let go, on one half for the frames that follow.</summary>
    static void Press(bool hold, bool left)
    {
        Input.SetMouse(hold, new Vector3(Screen.width * (left ? 0.25f : 0.75f), Screen.height * 0.5f, 0));
    }

    static void WaitUntil(StandInPlayer player, System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Frame) player.Wait(Frame);
    }

    static T Data<T>(string name) { return JsonUtility.FromJson<T>(Resources.Load<TextAsset>("JsonData/" + name).text); }

    /// <summary>A pickup or a window hazard of the data, initialized as the building does it.</summary>
    static GameObject Spawn(string prefab, string id, Transform parent)
    {
        GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefab), parent);
        if (go.GetComponent<Item>() != null) go.GetComponent<Item>().Initialize(Data<JsonClasses.Items>("WindowedItems").itemsList.First(i => i.ID == id));
        else
        {
            go.name = id;
            go.GetComponent<Enemy>().Initialize(Data<JsonClasses.Enemys>("WindowEnemys").enemysList.First(e => e.ID == id));
        }
        return go;
    }

    /// <summary>Put where the hero is, so the next physics step brings the contact.</summary>
    static GameObject SpawnAtHero(string prefab, string id)
    {
        GameObject go = Spawn(prefab, id, null);
        go.transform.position = Hero.position;
        return go;
    }

    /// <summary>A hazard on that wall about to meet the hero, as a player sees it coming.</summary>
    static bool Danger(bool left)
    {
        float z = Hero.position.z;
        foreach (GameObject g in EngineLoop.AllObjects())
        {
            BoxCollider box = g.activeInHierarchy && g.GetComponent<Enemy>() != null ? g.GetComponent<BoxCollider>() : null;
            if (box == null || !box.enabled || (g.transform.position.x < 0) != left) continue;
            bool falling = g.transform.parent != null && g.transform.parent.gameObject.tag == "FallingEnemy";
            float half = box.size.z / 2, hz = g.transform.position.z;
            if (hz - half < z + 0.25f + (falling ? 1.8f : 0.5f) && hz + half > z - 0.3f) return true;
        }
        return false;
    }

    /// <summary>One frame of a player who climbs or rests, and changes wall when a hazard comes.</summary>
    static void PlayFrame(StandInPlayer player, bool climb)
    {
        bool left = HeroLeft;
        if (Danger(left) && !Danger(!left)) { left = !left; climb = true; }
        Press(climb, left);
        player.Wait(Frame);
    }

    [Fact]
    public void HoldingTheScreenCountsFloorsAndPickupsCount()
    {
        StandInPlayer player = StartRun(11);
        GameConstants.Cheats.GodMode = true; // no hazard ends this run
        player.Wait(1);
        // At rest at the bottom the hero touches no rope: no floor is counted.
        Assert.Equal(1, GameConstants.MaxFloor);
        Assert.Equal(0, GameConstants.Score);

        player.Hold(2, true);
        Assert.True(HeroLeft);
        int floor = GameConstants.MaxFloor;
        Assert.InRange(floor, 5, 7);
        Assert.Equal(floor - 1, GameConstants.Score);
        Assert.Equal(floor, GameConstants.BestFloor);
        Assert.Contains("GameUI/Floor: \"" + (floor - 1) + "\"", player.ReadScreen());
        Assert.Contains("GameUI/Score: \"" + (floor - 1) + "\"", player.ReadScreen());

        // Let go: the hero slides down past the ropes of floors already counted.
        player.Wait(3);
        Assert.Equal(floor, GameConstants.MaxFloor);
        Assert.Equal(GameConstants.Player.MinPosition, Hero.position.z, 3);

        // Money in the window above, on the hero's wall: climbing into it takes it once.
        Transform above = GameObject.FindGameObjectsWithTag("Floor").Select(f => f.transform)
            .Where(f => f.position.z > Hero.position.z + 1.5f).OrderBy(f => f.position.z).First();
        Transform holder = above.Find("LeftWindow/Enemy");
        foreach (Transform t in holder) Object.Destroy(t.gameObject);
        holder.gameObject.SetActive(true);
        Spawn("Prefabs/Items/Money", "Money", holder);
        WaitUntil(player, () => { Press(true, true); return GameConstants.Money > 0; }, 3);
        player.Hold(0.5f, true);
        Assert.Equal(10, GameConstants.Money);
        Assert.Equal(10, GameConstants.OneGameStatistics.Money);
        Assert.Contains("GameUI/Money: \"$ 10\"", player.ReadScreen());

        // Holding the right half takes the hero to the right wall; the building brings hazards
        // and pickups to the windows and falling hazards by their period.
        player.Hold(2, false);
        Assert.False(HeroLeft);
        Assert.True(GameConstants.MaxFloor > floor);
        Assert.Contains(GameObject.FindGameObjectsWithTag("Window"), w => w.transform.Find("Enemy").childCount > 0);
        Assert.Contains(GameObject.FindGameObjectsWithTag("FallingEnemy"), s => s.transform.childCount > 0);
    }

    [Fact]
    public void AHitEndsTheRunAndTheRevivalsResumeIt()
    {
        StandInPlayer player = StartRun(5);
        GameConstants.AlienBlood = 30;
        // A brick falls on the resting hero's wall.
        EnemyManager.Instance.CreateEnemy(0, HeroLeft ? 1 : 0);
        WaitUntil(player, () => GameConstants.isGameOver, 5);
        Assert.True(GameConstants.isGameOver);
        Assert.Equal("Brick", GameConstants.WasKilledBy);
        string screen = player.ReadScreen();
        Assert.Contains("DeadUI/AlienBlood: \"30\"", screen);
        Assert.Contains("DeadUI/RevivalAB/Price: \"1\"", screen);
        Assert.Contains("DeadUI/RevivalAB [button, not interactable]", screen);
        player.Wait(1);
        Assert.Contains("DeadUI/RevivalAB [button]", player.ReadScreen());

        // Revival for alien blood: the price is paid and the run goes on.
        Assert.Null(player.Click("DeadUI/RevivalAB"));
        Assert.Equal(29, GameConstants.AlienBlood);
        Assert.False(GameConstants.isGameOver);
        Assert.DoesNotContain("DeadUI", player.ReadScreen());
        int floor = GameConstants.MaxFloor;
        player.Hold(1.5f, HeroLeft);
        Assert.True(GameConstants.MaxFloor > floor);

        // The bonus revival refills the free katana slots.
        player.Wait(2);
        GameConstants.isKatanaEnabled = true;
        GameConstants.KatanaSlot = 2;
        SpawnAtHero("Prefabs/Enemys/AC", "AC");
        WaitUntil(player, () => GameConstants.isGameOver, 1);
        player.Wait(1);
        screen = player.ReadScreen();
        Assert.Contains("DeadUI/RevivalAB/Price: \"5\"", screen);
        Assert.Contains("DeadUI/RevivalBonus/Price: \"20\"", screen);
        Assert.Contains("DeadUI/RevivalBonus/Katana/Value: \"2\"", screen);
        Assert.Null(player.Click("DeadUI/RevivalBonus"));
        Assert.Equal(9, GameConstants.AlienBlood);
        Assert.Equal(2, GameConstants.Katana);
        Assert.False(GameConstants.isGameOver);

        // After an ad (the stand-in's ad always finishes).
        player.Wait(3.5f);
        SpawnAtHero("Prefabs/Enemys/AC", "AC");
        WaitUntil(player, () => GameConstants.isGameOver, 1);
        player.Wait(1);
        Assert.Null(player.Click("DeadUI/RevivalAds"));
        Assert.False(GameConstants.isGameOver);
        Assert.Equal(0, GameConstants.RevivalAdCount);

        // Game over: saved, and the GameOver scene is loaded.
        player.Wait(3.5f);
        SpawnAtHero("Prefabs/Enemys/AC", "AC");
        WaitUntil(player, () => GameConstants.isGameOver, 1);
        player.Wait(1);
        Assert.Contains("DeadUI/RevivalAds [button, not interactable]", player.ReadScreen());
        Assert.Null(player.Click("DeadUI/GameOver"));
        Assert.Equal("GameOver", EngineLoop.ActiveScene);
    }

    [Fact]
    public void TheTutorialRunsItsStepsRestartsOnDeathAndFinishes()
    {
        Random.InitState(1);
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        Assert.Null(player.Click("MainMenu/Canvas/MainMenuScreen/Play"));
        Assert.Null(player.Click("MainMenu/Canvas/StartTutorialWindow/Start"));
        player.Wait(0.5f);
        Assert.Equal("Tutorial", EngineLoop.ActiveScene);
        string[] keys = { "Tutorial_Step1", "Tutorial_Step2", "Tutorial_Step3", "Tutorial_Step4", "Tutorial_Step5",
                          "Tutorial_Step6", "Tutorial_Step7", "Tutorial_Step8", "Tutorial_Finish" };
        Assert.Contains("Canvas/Text: \"" + LocalizationManager.GetLocalizedValue(keys[0]) + "\"", player.ReadScreen());

        // Pause and continue.
        Assert.Null(player.Click("Canvas/Pause"));
        Assert.True(GameConstants.Tutorial.isPaused);
        Assert.Null(player.Click("Canvas/PauseWindow/Continue"));
        Assert.False(GameConstants.Tutorial.isPaused);

        List<string> texts = new List<string>();
        bool effectShown = false;
        for (int f = 0; f < 60 * 120 && EngineLoop.ActiveScene == "Tutorial"; f++)
        {
            Text text = EngineLoop.FindPath("Canvas/Text").GetComponent<Text>();
            if (text.text.Length > 0 && (texts.Count == 0 || texts[texts.Count - 1] != text.text)) texts.Add(text.text);
            effectShown |= Object.FindObjectOfType<AchievementEffect>() != null;
            int step = GameConstants.Tutorial.currentStep;
            if (step <= 2 && !GameConstants.Tutorial.isStep2Complete)
            {
                // Tap the side the lesson asks for.
                Press(f % 20 == 0, !GameConstants.Tutorial.isStep1Complete);
                player.Wait(Frame);
            }
            else if (step == 3 && GameConstants.Tutorial.deadCntd == 0)
            {
                // The first time round the player does not dodge, and the hazard ends the try.
                Press(false, HeroLeft);
                player.Wait(Frame);
            }
            else PlayFrame(player, step >= 4);
        }
        Press(false, true);

        Assert.Equal(keys.Select(LocalizationManager.GetLocalizedValue), texts);
        Assert.Equal(1, GameConstants.Tutorial.deadCntd);
        Assert.True(effectShown);
        Assert.Equal("MainMenu", EngineLoop.ActiveScene);
        Assert.True(GameConstants.Tutorial.isComplete);
        Assert.True(GameConstants.Achievements.TutorialFinished);
        string sent = File.ReadAllLines(Path.Combine(player.DataFolder, StatisticsServer.FileName)).Last(l => l.StartsWith("UploadTutorialData"));
        Assert.Contains("\"Result\":1", sent);
        Assert.Contains("\"Step\":8", sent);
        Assert.Contains("\"Deaths\":1", sent);

        // Complete, Play goes straight to a run.
        player.Wait(3);
        Assert.Null(player.Click("MainMenu/Canvas/MainMenuScreen/Play"));
        Assert.Equal("Game", EngineLoop.ActiveScene);
    }

    [Fact]
    public void EachBoxBonusStartsWhatItNames()
    {
        StandInPlayer player = StartRun(7);
        GameConstants.Cheats.GodMode = true;
        GameConstants.MaxFloor = 10; // every bonus is open from floor 10
        JsonClasses.BonusBoxParams[] bonuses = Data<JsonClasses.BonusBox>("BonusBox").bonusBoxList;
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < 60 && seen.Count < bonuses.Length; i++)
        {
            GameConstants.isCrazyMoney = GameConstants.isGodModeShield = GameConstants.isGodModeFalling = false;
            GameConstants.GuardModeCount = GameConstants.BonusesEnemyCount = 0;
            int money = GameConstants.Money, boxes = GameConstants.Statistics.BoxCntr;
            SpawnAtHero("Prefabs/Items/Box", "Box");
            player.Wait(2 * Frame);
            Assert.Equal(boxes + 1, GameConstants.Statistics.BoxCntr);
            string shown = EngineLoop.FindPath("GameUI/BoxItem").GetComponent<Text>().text;
            JsonClasses.BonusBoxParams bonus = bonuses.Single(b => LocalizationManager.GetLocalizedValue(b.Name) == shown);
            seen.Add(bonus.ID);
            Assert.Contains("GameUI/BoxItem: \"" + shown + "\"", player.ReadScreen());
            Assert.Equal(bonus.ID == "CrazyMoney", GameConstants.isCrazyMoney);
            Assert.Equal(bonus.ID == "Shield", GameConstants.isGodModeShield);
            Assert.Equal(bonus.ID == "Guard", GameConstants.isGodModeFalling);
            Assert.Equal(bonus.ID == "BonusEnemies" ? (int)bonus.Time : 0, GameConstants.BonusesEnemyCount);
            Assert.Equal(bonus.ID == "Money" ? money + bonus.Money : money, GameConstants.Money);
            if (bonus.ID == "Shield") Assert.True(Player.Instance.guard.activeSelf);
            if (bonus.ID == "Guard") Assert.Equal((int)bonus.Time, GameConstants.GuardModeCount);
            if (bonus.ID == "CrazyMoney") Assert.InRange(GameConstants.CrazyMoneyTime, bonus.Time - 0.1f, bonus.Time);
        }
        Assert.Equal(bonuses.Length, seen.Count);
    }

    [Fact]
    public void AKatanaCutsAndIsSpentGodModeProtectsWithoutSpending()
    {
        StandInPlayer player = StartRun(3);
        GameConstants.isKatanaEnabled = true;
        GameConstants.KatanaSlot = 1;
        GameConstants.Katana = 1;
        GameObject man = SpawnAtHero("Prefabs/Enemys/Man", "Man");
        player.Wait(2 * Frame);
        Assert.False(GameConstants.isGameOver);
        Assert.Equal(0, GameConstants.Katana);
        Assert.Equal(3, GameConstants.Score);
        Assert.Equal(1, GameConstants.OneGameStatistics.ManCntr);
        Assert.False(man.GetComponent<BoxCollider>().enabled);
        Assert.True(man.transform.GetChild(0).gameObject.activeSelf); // the cut shows

        // God mode (the shield) protects from a man and a brick and spends nothing.
        GameConstants.Katana = 1;
        GameConstants.isGodModeShield = true;
        GameConstants.GodModeShieldTime = 20;
        SpawnAtHero("Prefabs/Enemys/Man", "Man");
        player.Wait(2 * Frame);
        EnemyManager.Instance.CreateEnemy(0, HeroLeft ? 1 : 0);
        WaitUntil(player, () => GameConstants.OneGameStatistics.BrickCntr > 0, 5);
        Assert.False(GameConstants.isGameOver);
        Assert.Equal(1, GameConstants.Katana);
        Assert.Equal(2, GameConstants.OneGameStatistics.ManCntr);
        Assert.Equal(1, GameConstants.OneGameStatistics.BrickCntr);

        // A katana does not cut what it does not cut: a flower pot ends the run.
        GameConstants.isGodModeShield = false;
        player.Wait(Frame);
        SpawnAtHero("Prefabs/Enemys/WFPot", "WFPot");
        player.Wait(2 * Frame);
        Assert.True(GameConstants.isGameOver);
        Assert.Equal("WFPot", GameConstants.WasKilledBy);
        Assert.Equal(1, GameConstants.Katana);
    }

    [Fact]
    public void PauseStopsTheRunAndResumesIt()
    {
        StandInPlayer player = StartRun(9);
        Assert.Null(player.Click("GameUI/Pause"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("GameUI/PauseWindow/Continue [button]", player.ReadScreen());
        Transform floor = GameObject.FindGameObjectsWithTag("Floor")[0].transform;
        float heroZ = Hero.position.z, floorZ = floor.position.z;
        player.Hold(1, true);
        Assert.Equal(heroZ, Hero.position.z);
        Assert.Equal(floorZ, floor.position.z);
        Assert.Equal(1, GameConstants.MaxFloor);

        Assert.Null(player.Click("GameUI/PauseWindow/Continue"));
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("PauseWindow", player.ReadScreen());
        player.Hold(1, true);
        Assert.True(Hero.position.z > heroZ);
        Assert.True(GameConstants.MaxFloor > 1);

        // Escape pauses too; the pause button resumes.
        Assert.Null(player.Key("Escape"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(player.Click("GameUI/Pause"));
        Assert.Equal(1f, Time.timeScale);
    }
}
