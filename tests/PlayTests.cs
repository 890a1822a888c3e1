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

    /// <summary>From the start: MainMenu, Play, then skip the tutorial for the Game scene, or start it.</summary>
    static StandInPlayer StartRun(int seed, string choice = "Skip", string scene = "Game")
    {
        Random.InitState(seed);
        StandInPlayer player = Harness.NewGame();
        player.Wait(3);
        Assert.Null(player.Click("MainMenu/Canvas/MainMenuScreen/Play"));
        Assert.Null(player.Click("MainMenu/Canvas/StartTutorialWindow/" + choice));
        player.Wait(0.2f);
        Assert.Equal(scene, EngineLoop.ActiveScene);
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
            go.GetComponent<Enemy>().Initialize(Data<JsonClasses.Enemys>("WindowEnemys").enemysList
                .Concat(Data<JsonClasses.Enemys>("BonusesEnemy").enemysList).First(e => e.ID == id));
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

    static Dictionary<GameObject, float> lastZ = new Dictionary<GameObject, float>();

    /// <summary>Seconds (up to 2) until the hero, held or let go on that wall, first touches one of
    /// the hazards seen coming there.</summary>
    static float Contact(List<(float z, float v, float half, bool left)> hazards, bool left, bool hold)
    {
        float z = Hero.position.z, v = Utils.GetNewPLayerPosition(hold ? GameConstants.Player.UpSpeed : GameConstants.Player.DownSpeed);
        for (float t = 0; t < 2; t += Frame)
        {
            float hero = Mathf.Clamp(z + v * t, GameConstants.Player.MinPosition, GameConstants.Player.MaxPosition);
            foreach (var h in hazards)
            {
                float hz = h.z + h.v * t;
                if (h.left == left && hz > -4 && System.Math.Abs(hz - hero) < h.half + 0.3f) return t;
            }
        }
        return 2;
    }

    /// <summary>One frame of a player who watches the hazards come and climbs (or rests) on the wall
    /// that they reach last.</summary>
    static void PlayFrame(StandInPlayer player, bool climb)
    {
        // Between a death in the tutorial and the new hero, there is no hero to steer.
        if (Player.Instance == null) { player.Wait(Frame); return; }
        List<(float, float, float, bool)> hazards = new List<(float, float, float, bool)>();
        Dictionary<GameObject, float> now = new Dictionary<GameObject, float>();
        foreach (GameObject g in EngineLoop.AllObjects())
        {
            BoxCollider box = g.activeInHierarchy && g.GetComponent<Enemy>() != null ? g.GetComponent<BoxCollider>() : null;
            if (box == null || !box.enabled) continue;
            float z = now[g] = g.transform.position.z;
            hazards.Add((z, lastZ.TryGetValue(g, out float z0) ? (z - z0) / Frame : -1f, box.size.z / 2, g.transform.position.x < 0));
        }
        lastZ = now;
        bool side = HeroLeft;
        (bool left, bool hold) best = (side, climb);
        foreach (var option in new[] { (!side, climb), (side, !climb), (!side, !climb) })
            if (Contact(hazards, option.Item1, option.Item2) > Contact(hazards, best.left, best.hold)) best = option;
        Press(best.hold || best.left != side, best.left);
        player.Wait(Frame);
    }

    /// <summary>Climbs on the hero's wall, whatever comes, until done.</summary>
    static void ClimbUntil(StandInPlayer player, System.Func<bool> done, float seconds)
    {
        WaitUntil(player, () => { Press(true, HeroLeft); return done(); }, seconds);
        Press(false, HeroLeft);
    }

    [Fact]
    public void HoldingTheScreenCountsFloorsAndPickupsCount()
    {
        int errors = EngineLoop.ErrorCount;
        StandInPlayer player = StartRun(11);
        GameConstants.Cheats.GodMode = true; // no hazard ends this run
        player.Wait(1);
        // At rest at the bottom the hero touches no rope: no floor is counted.
        Assert.Equal(1, GameConstants.MaxFloor);
        Assert.Equal(0, GameConstants.Score);

        player.Hold(2.5f, true);
        Assert.True(HeroLeft);
        int floor = GameConstants.MaxFloor;
        Assert.InRange(floor, 5, 8);
        // A point for each rope that raises the floor (a floor that left the screen first is skipped).
        Assert.InRange(GameConstants.Score, floor - 2, floor - 1);
        Assert.Equal(floor, GameConstants.BestFloor);
        Assert.Equal(GameConstants.Score, GameConstants.BestScore);
        Assert.Contains("GameUI/Floor: \"" + (floor - 1) + "\"", player.ReadScreen());
        Assert.Contains("GameUI/Score: \"" + GameConstants.Score + "\"", player.ReadScreen());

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
        ClimbUntil(player, () => GameConstants.Money > 0, 3);
        player.Wait(Frame);
        Assert.Equal(10, GameConstants.Money);
        Assert.Equal(10, GameConstants.OneGameStatistics.Money);
        Assert.Contains("GameUI/Money: \"$ 10\"", player.ReadScreen());

        // Holding the right half takes the hero to the right wall; the building brings hazards
        // and pickups to the windows and falling hazards by their period.
        bool inWindow = false, falling = false;
        for (float t = 0; t < 3; t += Frame)
        {
            Press(true, false);
            player.Wait(Frame);
            inWindow |= GameObject.FindGameObjectsWithTag("Window").Any(w => w.transform.Find("Enemy").childCount > 0);
            falling |= GameObject.FindGameObjectsWithTag("FallingEnemy").Any(s => s.transform.childCount > 0);
        }
        Press(false, false);
        Assert.False(HeroLeft);
        Assert.True(GameConstants.MaxFloor > floor);
        Assert.True(inWindow);
        Assert.True(falling);
        Assert.Equal(errors, EngineLoop.ErrorCount); // no script threw
    }

    /// <summary>An air conditioner (which nothing protects from but god mode) at the hero.</summary>
    internal static void Kill(StandInPlayer player)
    {
        // A box taken on the way may have started a god mode.
        GameConstants.isGodModeShield = GameConstants.isGodModeFalling = false;
        SpawnAtHero("Prefabs/Enemys/AC", "AC");
        WaitUntil(player, () => GameConstants.isGameOver, 1);
        Assert.True(GameConstants.isGameOver);
    }

    [Fact]
    public void AHitEndsTheRunAndTheRevivalsResumeIt()
    {
        StandInPlayer player = StartRun(5);
        GameConstants.AlienBlood = 30;
        // A brick falls on the hero's wall, and the hero climbs into it.
        EnemyManager.Instance.CreateEnemy(0, HeroLeft ? 0 : 1);
        ClimbUntil(player, () => GameConstants.isGameOver, 5);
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
        // With the death screen closed, Escape pauses the run instead of ending it.
        Assert.Null(player.Key("Escape"));
        Assert.Equal("Game", EngineLoop.ActiveScene);
        Assert.Equal(0f, Time.timeScale);
        Assert.Null(player.Click("GameUI/Pause"));

        // The bonus revival refills the free katana slots: two, and one for each tier reached.
        player.Wait(2);
        GameConstants.isKatanaEnabled = true;
        GameConstants.KatanaSlot = 2;
        int slots = 2 + GameConstants.AchievementSkills.Katana_Slot_Inc;
        Kill(player);
        player.Wait(1);
        screen = player.ReadScreen();
        Assert.Contains("DeadUI/RevivalAB/Price: \"5\"", screen);
        Assert.Contains("DeadUI/RevivalBonus/Price: \"20\"", screen);
        Assert.Contains("DeadUI/RevivalBonus/Katana/Value: \"" + slots + "\"", screen);
        Assert.Null(player.Click("DeadUI/RevivalBonus"));
        Assert.Equal(9, GameConstants.AlienBlood);
        Assert.Equal(slots, GameConstants.Katana);
        Assert.False(GameConstants.isGameOver);

        // After an ad (the stand-in's ad always finishes).
        player.Wait(3.5f);
        Kill(player);
        player.Wait(1);
        Assert.Null(player.Click("DeadUI/RevivalAds"));
        Assert.False(GameConstants.isGameOver);
        Assert.Equal(0, GameConstants.RevivalAdCount);

        // Game over: saved, and the GameOver scene is loaded.
        player.Wait(3.5f);
        Kill(player);
        player.Wait(1);
        Assert.Contains("DeadUI/RevivalAds [button, not interactable]", player.ReadScreen());
        int best = GameConstants.BestFloor, bestScore = GameConstants.BestScore;
        Assert.Null(player.Click("DeadUI/GameOver"));
        Assert.Equal("GameOver", EngineLoop.ActiveScene);

        // The best floor and score are kept across a restart.
        Harness.Restart(player.DataFolder).Wait(1);
        Assert.True(best > 1);
        Assert.Equal(best, GameConstants.BestFloor);
        Assert.Equal(bestScore, GameConstants.BestScore);
    }

    [Fact]
    public void TheTutorialRunsItsStepsRestartsOnDeathAndFinishes()
    {
        int errors = EngineLoop.ErrorCount;
        StandInPlayer player = StartRun(1, "Start", "Tutorial");
        player.Wait(0.3f);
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
                // The first time round the player climbs and does not dodge: a hazard ends the try.
                Press(true, HeroLeft);
                player.Wait(Frame);
            }
            else PlayFrame(player, step >= 4);
        }
        Press(false, true);

        Assert.Equal(keys.Select(LocalizationManager.GetLocalizedValue), texts);
        Assert.Equal(errors, EngineLoop.ErrorCount);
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

    /// <summary>Plays the tutorial frame by frame until done, tapping the lessons of steps 1 and 2.</summary>
    static void PlayTutorialUntil(StandInPlayer player, System.Func<bool> done, float seconds)
    {
        for (int f = 0; f < 60 * seconds && !done(); f++)
        {
            if (GameConstants.Tutorial.currentStep <= 2 && !GameConstants.Tutorial.isStep2Complete)
            {
                Press(f % 20 == 0, !GameConstants.Tutorial.isStep1Complete);
                player.Wait(Frame);
            }
            else PlayFrame(player, GameConstants.Tutorial.currentStep >= 4);
        }
    }

    [Fact]
    public void ATutorialWindowHazardThatLeftUnpassedComesAgain()
    {
        int errors = EngineLoop.ErrorCount;
        StandInPlayer player = StartRun(3, "Start", "Tutorial");
        // Climbing into the step 6 pot ends the try: the lesson starts again with no hazard, and a
        // pause while it waits for one keeps the floors, and so the hazard, from coming.
        PlayTutorialUntil(player, () => GameConstants.Tutorial.currentStep == 6 && GameObject.Find("WFPot") != null, 90);
        WaitUntil(player, () => { Press(true, true); return GameConstants.Tutorial.deadCntd == 1; }, 10);
        Press(false, true);
        player.Wait(0.1f);
        Assert.Null(GameObject.Find("WFPot"));
        Assert.Null(player.Click("Canvas/Pause"));
        player.Wait(6);
        Assert.Null(player.Click("Canvas/PauseWindow/Continue"));
        foreach (var (step, hazard) in new[] { (6, "WFPot"), (7, "AC") })
        {
            PlayTutorialUntil(player, () => GameConstants.Tutorial.currentStep == step && GameObject.Find(hazard) != null, 90);
            // The player rests at the bottom until the hazard has left the screen unpassed ...
            Press(false, true);
            WaitUntil(player, () => GameObject.Find(hazard) == null, 15);
            Assert.Null(GameObject.Find(hazard));
            // ... and the lesson brings another one instead of waiting for ever.
            WaitUntil(player, () => GameObject.Find(hazard) != null, 5);
            Assert.NotNull(GameObject.Find(hazard));
            Assert.Equal(step, GameConstants.Tutorial.currentStep);
        }
        PlayTutorialUntil(player, () => GameConstants.Tutorial.isComplete, 60);
        Assert.True(GameConstants.Tutorial.isComplete);
        Assert.Equal(errors, EngineLoop.ErrorCount);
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
            Assert.Equal(bonus.ID == "BonusEnemies", GameConstants.BonusesEnemyCount > 0);
            Assert.Equal(bonus.ID == "Money" ? money + bonus.Money : money, GameConstants.Money);
            if (bonus.ID == "Shield") Assert.True(Player.Instance.guard.activeSelf);
            if (bonus.ID == "Guard") Assert.Equal((int)bonus.Time, GameConstants.GuardModeCount);
            // The building may have placed one bonus enemy already.
            if (bonus.ID == "BonusEnemies") Assert.InRange(GameConstants.BonusesEnemyCount, (int)bonus.Time - 1, (int)bonus.Time);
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
        EnemyManager.Instance.CreateEnemy(0, HeroLeft ? 0 : 1);
        ClimbUntil(player, () => GameConstants.OneGameStatistics.BrickCntr > 0, 5);
        Assert.False(GameConstants.isGameOver);
        Assert.Equal(1, GameConstants.Katana);
        Assert.Equal(2, GameConstants.OneGameStatistics.ManCntr);
        Assert.Equal(1, GameConstants.OneGameStatistics.BrickCntr);
        // A bird flying holds back the falling hazards; cut down, it holds nothing back once gone.
        GameObject bird = Spawn("Prefabs/Enemys/Pigeon", "Pigeons", null);
        bird.transform.position = Hero.position + new Vector3(0, 0, 2);
        player.Wait(Frame);
        Assert.True(GameConstants.isHorisontalEnemyActive);
        bird.transform.position = Hero.position;
        player.Wait(2 * Frame);
        Assert.False(bird.GetComponent<BoxCollider>().enabled);
        WaitUntil(player, () => bird == null, 6);
        Assert.False(GameConstants.isHorisontalEnemyActive);

        // A katana does not cut what it does not cut: a flower pot ends the run.
        GameConstants.isGodModeShield = GameConstants.isGodModeFalling = false;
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
