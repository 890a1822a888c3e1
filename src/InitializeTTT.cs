/*
 * Awake keeps the first instance and gives it three audio sources: looping music stored in
 * GameConstants, one shared source for effects, and a looping source for the shield. It then loads
 * the save, the install referrer, the language and the player data in that order. Start sends the
 * app-start statistics at once unless a PopupWindow is on screen. Sprites from every folder go
 * through one cache. Each statistics method fills a StatisticsJSON object with the app UUID and
 * sends it to StatisticsServer.
 */
using System.Collections.Generic;
using UnityEngine;
using FentaVo;

/// <summary>
/// The game's start-up object: MainMenu holds it and it lives on across scenes. It loads the save,
/// the language and the active character, plays sounds, keeps the sprites it has loaded and sends
/// the statistics requests. The copy that MainMenu brings on a later visit destroys itself.
/// </summary>
public class InitializeTTT : MonoBehaviour
{
    public static InitializeTTT Instance { get; private set; }

    private const string ButtonSound = "Sounds/button";
    private const string ShieldSound = "Sounds/shield";

    private AudioSource sound;
    private AudioSource shieldSound;
    /// <summary>
    /// Keyed by the full path. A missing sprite is stored as null too, so it is not looked up
    /// again.
    /// </summary>
    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroy takes effect at the end of the frame, so the return keeps this copy from
            // taking over Instance and loading everything a second time.
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Order matters: the menu and everything after it read what is loaded here.
        GameConstants.backgroundMusic = gameObject.AddComponent<AudioSource>();
        GameConstants.backgroundMusic.loop = true;
        sound = gameObject.AddComponent<AudioSource>();
        shieldSound = gameObject.AddComponent<AudioSource>();
        shieldSound.loop = true;

        SaveLoadData.LoadData();
        GameStatistics.GetReffererId();
        if (string.IsNullOrEmpty(GameConstants.InstallReferrer))
        {
            GameConstants.InstallReferrer = GameConstants.DefaultInstallReferrer;
        }
        Utils.LoadLanguage();
        Utils.LoadPlayersData();
    }

    private void Start()
    {
        // A message sequence on screen runs SecondInitialize when its last message closes.
        if (Instance == this && FindObjectOfType<PopupWindow>() == null)
        {
            // The Instance check keeps a copy that Awake is destroying from sending the
            // statistics.
            SecondInitialize();
        }
    }

    public void SecondInitialize()
    {
        SendAppStartStats(GameStatistics.AppStartJson());
    }

    public void PlaySound(string path)
    {
        // With sound effects off nothing plays, and the shared source keeps its last clip.
        if (!GameConstants.Settings.isSfxOn)
            return;
        AudioClip clip = Utils.GetAudioClip(path);
        // A path with no clip leaves whatever the source was playing untouched.
        if (clip != null)
        {
            // One source serves every effect, so a new sound cuts off one that is still playing.
            sound.clip = clip;
            sound.Play();
        }
    }

    public void PlayDefaultButtonSound()
    {
        PlaySound(ButtonSound);
    }

    public void PlayShieldSound()
    {
        // The isPlaying check lets callers repeat the call while the shield is up without
        // restarting the loop.
        if (GameConstants.Settings.isSfxOn && !shieldSound.isPlaying)
        {
            shieldSound.clip = Utils.GetAudioClip(ShieldSound);
            shieldSound.Play();
        }
    }

    public void StopShieldSound()
    {
        // Stops even when sound effects are off, so a loop started before the setting changed can
        // still be ended.
        shieldSound.Stop();
    }

    private Sprite GetSprite(string folder, string name)
    {
        // The folder ends with a slash, so "Sprites/Footprint/" and "step" give
        // "Sprites/Footprint/step".
        string path = folder + name;
        Sprite sprite;
        if (!sprites.TryGetValue(path, out sprite))
        {
            sprite = Resources.Load<Sprite>(path);
            sprites[path] = sprite;
        }
        return sprite;
    }

    public Sprite GetGamePlayersSprite(string name)
    {
        return GetSprite("Sprites/GamePlayers/", name);
    }

    public Sprite GetMainMenuSprite(string name)
    {
        return GetSprite("Sprites/MainMenu/", name);
    }

    public Sprite GetFootprintSprite(string name)
    {
        return GetSprite("Sprites/Footprint/", name);
    }

    public void SendAppStartStats(string json)
    {
        StatisticsServer.Send("AppStart", json);
    }

    public void UpdateNickName()
    {
        StatisticsJSON.NickNameStats stats = new StatisticsJSON.NickNameStats();
        stats.UUID = GameStatistics.GetAppUIID();
        stats.NickName = GameConstants.Settings.Name;
        StatisticsServer.Send("UpdateNickName", JsonUtility.ToJson(stats));
    }

    public void UploadTutorialData(int result, int step, int seconds, int deaths)
    {
        StatisticsJSON.TutorialStats stats = new StatisticsJSON.TutorialStats();
        stats.UUID = GameStatistics.GetAppUIID();
        stats.Result = result;
        stats.Step = step;
        stats.Seconds = seconds;
        stats.Deaths = deaths;
        StatisticsServer.Send("UploadTutorialData", JsonUtility.ToJson(stats));
    }

    public void UploadAdsData(string network, string type, string placement)
    {
        StatisticsJSON.AdsStats stats = new StatisticsJSON.AdsStats();
        stats.UUID = GameStatistics.GetAppUIID();
        stats.Network = network;
        stats.Type = type;
        stats.Placement = placement;
        StatisticsServer.Send("UploadAdsData", JsonUtility.ToJson(stats));
    }
}
