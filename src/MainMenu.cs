/*
 * Drives the main menu scene. On the first start of each app launch, it shows a loading screen and
 * renders random room pictures into shared sprite arrays. It then returns to the menu and asks for
 * a nickname or shows tips. On every start, it reads the player list from a JSON resource into the
 * player buttons and writes currency and equipment counts into the menu labels.
 * GenerateInteriorTextures is a coroutine that builds each room by hiding everything under
 * regenerateWindow, turning on random paths through ActivateItem, and capturing the result with
 * FullCamera and ChunkCamera.
 */
#pragma warning disable 0436

using System.Collections;
using FentaVo;
using JsonClasses;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public static MainMenu Instance { get; private set; }
    public GameObject LoadingScreen;
    public GameObject MainMenuScreen;
    public Slider LoadingSlider;

    private float loadingTime;
    /// <summary>
    /// Counts finished captures across both generation loops and never goes down; UpdateLoadingBar
    /// uses it as the slider value.
    /// </summary>
    private int TextureCntr;

    public Camera FullCamera;
    public Camera ChunkCamera;

    public GameObject regenerateWindow;
    WindowItems wndowItems;

    public Text Money;
    public Text AlienBlood;
    public Text Energy;
    public Text Katana;
    public Text Helmet;

    public GameObject[] PlayersButtons;

    public GameObject Tips;
    public GameObject giftWindow;

    public GameObject NickNameWindow;
    public GameObject StartTutorialWindow;

    /// <summary>
    /// Number of pictures in each sprite array; it also sets the loading bar range through
    /// UpdateLoadingBar.
    /// </summary>
    int interiorCount = 30;

    private Players Players;

    /// <summary>
    /// Loads the curtain, room, lamp and interior path lists that RegenerateInterior picks from, so
    /// it has to run before the first RegenerateInterior call.
    /// </summary>
    private void ReadWindowItemsData()
    {
        var json = Resources.Load<TextAsset>("JsonData/WindowItems");
        wndowItems = JsonUtility.FromJson<WindowItems>(json.text);
        if (wndowItems == null)
            Utils.LOG_ERROR("WindowItems data is empty");
    }

    private void Start()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);

        Screen.fullScreen = true;

        // A static flag, so picture generation, the launch counter increase and challenge loading
        // happen on the first menu start only, not when coming back to the menu from another
        // scene.
        if (GameConstants.isFirstInitialize)
        {
            SaveLoadData.IncreaseAppStartCntr();
            GameConstants.isFirstInitialize = false;
            // The coroutine spreads over many frames while Start goes on, so LoadPlayersData and
            // UpdateData below finish before the first picture is captured.
            StartCoroutine(GenerateInteriorTextures());
            ChallengeUtils.LoadChallenges();
        }

        LoadPlayersData();
        UpdateData();
    }

    private void UpdateLoadingBar()
    {
        loadingTime += Time.deltaTime;

        LoadingSlider.minValue = 0f;
        // Three captures per picture: interiorCount open full shots plus interiorCount open chunk
        // shots plus interiorCount closed shots, so TextureCntr ends at interiorCount*3 and the bar
        // is full with the last capture.
        LoadingSlider.maxValue = interiorCount * 3;
        LoadingSlider.value = TextureCntr;
    }

    /// <summary>
    /// Runs once per app launch and fills the static GameConstants.Interior sprite arrays,
    /// interiorCount entries each, with randomized room renders taken from regenerateWindow.
    /// </summary>
    private IEnumerator GenerateInteriorTextures()
    {
        ReadWindowItemsData();
        loadingTime = 0f;
        LoadingScreen.SetActive(true);
        regenerateWindow.SetActive(true);
        MainMenuScreen.SetActive(false);

        // Yield on a new frame to make sure it switches on screen.
        yield return null;

        // Arrays are sized by interiorCount and indexed by the loop counter; changing interiorCount
        // changes both the picture count and the progress bar range.
        GameConstants.Interior.interiorsOpen = new Sprite[interiorCount];
        GameConstants.Interior.interiorsOpen_Chunk = new Sprite[interiorCount];
        GameConstants.Interior.interiorsClosed = new Sprite[interiorCount];

        // First pass: each room with an open window is captured twice, whole by FullCamera and in
        // part by ChunkCamera, into the same index of two arrays.
        for (int i = 0; i < interiorCount; i++)
        {
            //hide all. no need to delay for smooth visual.
            HideAllChildObjects(regenerateWindow);
            RegenerateInterior(true);

            // Yield on a new frame to make sure it switches off screen.
            yield return null;

            // Capture size follows the screen with integer math: if Screen.width is twice
            // GameConstants.Game.width, w is 200, and any fraction is dropped.
            int w = Screen.width * 100 / GameConstants.Game.width;
            int h = Screen.height * 75 / GameConstants.Game.height;

            // The camera renders into a temporary texture, which is made the active render texture
            // because ReadPixels copies from the active one. Apply uploads the copied pixels, and
            // only after that are the camera target and active texture cleared and the temporary
            // texture released.
            RenderTexture rt_full = RenderTexture.GetTemporary(w, h, 24 /*depth*/, RenderTextureFormat.ARGB32);
            FullCamera.targetTexture = rt_full;
            Texture2D texture_full = new Texture2D(rt_full.width, rt_full.height, TextureFormat.ARGB32, false);
            FullCamera.Render();
            RenderTexture.active = rt_full;
            texture_full.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
            texture_full.Apply();
            RenderTexture.active = null;
            FullCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt_full);

            // The new Texture2D is not destroyed here, because the sprite refers to it.
            GameConstants.Interior.interiorsOpen[i] = Sprite.Create(texture_full, new Rect(0.0f, 0.0f, texture_full.width, texture_full.height), new Vector2(0.5f, 0.5f));

            TextureCntr++;
            UpdateLoadingBar();

            // Yield on a new frame to make sure it switches on screen.
            yield return null;

            // Same scaling with other factors: with the screen at the game size, the chunk capture
            // is 79 by 27 pixels.
            w = Screen.width * 79 / GameConstants.Game.width;
            h = Screen.height * 27 / GameConstants.Game.height;

            RenderTexture rt_chunk = RenderTexture.GetTemporary(w, h, 24 /*depth*/, RenderTextureFormat.ARGB32);
            ChunkCamera.targetTexture = rt_chunk;
            Texture2D texture_chunk = new Texture2D(rt_chunk.width, rt_chunk.height, TextureFormat.ARGB32, false);
            ChunkCamera.Render();
            RenderTexture.active = rt_chunk;
            texture_chunk.ReadPixels(new Rect(0, 0, rt_chunk.width, rt_chunk.height), 0, 0);
            texture_chunk.Apply();
            RenderTexture.active = null;
            ChunkCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt_chunk);

            GameConstants.Interior.interiorsOpen_Chunk[i] = Sprite.Create(texture_chunk, new Rect(0.0f, 0.0f, texture_chunk.width, texture_chunk.height), new Vector2(0.5f, 0.5f));

            TextureCntr++;
            UpdateLoadingBar();
        }

        // Second pass: closed-window rooms, captured by FullCamera only. Here the yield comes
        // before the rebuild, so each room is built and captured in the same frame.
        for (int i = 0; i < interiorCount; i++)
        {
            // Yield on a new frame to make sure it switches off screen.
            yield return null;

            //hide all. no need to delay for smooth visual.
            HideAllChildObjects(regenerateWindow);

            RegenerateInterior(false);

            int w = Screen.width * 100 / GameConstants.Game.width;
            int h = Screen.height * 75 / GameConstants.Game.height;

            RenderTexture rt_full = RenderTexture.GetTemporary(w, h, 24 /*depth*/, RenderTextureFormat.ARGB32);
            FullCamera.targetTexture = rt_full;
            Texture2D texture_full = new Texture2D(rt_full.width, rt_full.height, TextureFormat.ARGB32, false);
            FullCamera.Render();
            RenderTexture.active = rt_full;
            texture_full.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
            texture_full.Apply();
            RenderTexture.active = null;
            FullCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt_full);

            GameConstants.Interior.interiorsClosed[i] = Sprite.Create(texture_full, new Rect(0.0f, 0.0f, texture_full.width, texture_full.height), new Vector2(0.5f, 0.5f));

            TextureCntr++;
            UpdateLoadingBar();
        }

        // After all captures, the menu comes back. An empty nickname opens the nickname window,
        // which shows the tips itself when it closes; otherwise tips show right away if they are
        // turned on.
        LoadingScreen.SetActive(false);
        regenerateWindow.SetActive(false);
        MainMenuScreen.SetActive(true);

        if (string.IsNullOrEmpty(GameConstants.Settings.Name))
        {
            NickNameWindow.SetActive(true);
        }
        else
        {
            if (GameConstants.Settings.isTipsOn)
                Tips.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the whole subtree depth first, each child after its own descendants. At every level,
    /// it also destroys the children of a direct child named Enemy. Destroy only takes effect at
    /// the end of the frame, so those objects still exist until then.
    /// </summary>
    private void HideAllChildObjects(GameObject obj)
    {
        foreach (Transform child in obj.transform)
        {
            HideAllChildObjects(child.gameObject);
            child.gameObject.SetActive(false);
        }

        Transform parent_enemy = obj.transform.Find("Enemy");
        if (parent_enemy != null)
        {
            for (int i = 0; i < parent_enemy.childCount; i++)
            {
                Destroy(parent_enemy.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Builds one random room under regenerateWindow: one curtain from the opened or closed list,
    /// every roomList entry without tint, one lamp, and the Left, Center and Right paths from a
    /// single interior entry so the three parts match. Only the picked items and their ancestors
    /// end up active, because HideAllChildObjects ran just before.
    /// </summary>
    private void RegenerateInterior(bool isWindowOpened)
    {
        //generate item and activate destination game object and color it
        if (isWindowOpened)
            ActivateItem(regenerateWindow, 
                wndowItems.openedWindow.curtainList[Utils.RandomRange(0, wndowItems.openedWindow.curtainList.Length)].Path, true);
        else
            ActivateItem(regenerateWindow, 
                wndowItems.closedWindow.curtainList[Utils.RandomRange(0, wndowItems.closedWindow.curtainList.Length)].Path, true);

        foreach (JsonClasses.Item _item in wndowItems.roomList)
        {
            ActivateItem(regenerateWindow, _item.Path);
        }

        ActivateItem(regenerateWindow, wndowItems.lampList[Utils.RandomRange(0, wndowItems.lampList.Length)].Path, true);

        int index = Utils.RandomRange(0, wndowItems.interiorList.Length);
        ActivateItem(regenerateWindow, wndowItems.interiorList[index].Left, true);
        ActivateItem(regenerateWindow, wndowItems.interiorList[index].Center, true);
        ActivateItem(regenerateWindow, wndowItems.interiorList[index].Right, true);
    }

    /// <summary>
    /// Looks up Path relative to Parent and does nothing when the path is empty or not found. The
    /// found object, its parent, its grandparent and its direct children are all turned on, so
    /// paths are expected to sit at least two levels below Parent.
    /// </summary>
    private void ActivateItem(GameObject Parent, string Path, bool SetColor = false)
    {
        if (string.IsNullOrEmpty(Path))
            return;
        Transform item = Parent.transform.Find(Path);

        if (item != null)
        {
            //set color if SetColor is true and dice shows us to set color on this element 
            if (SetColor && Utils.RandomBool())
            {
                SpriteRenderer spr = item.gameObject.GetComponent<SpriteRenderer>();
                if(spr != null)
                    spr.color = Color.HSVToRGB(Utils.RandomRange(0f, 1f), Utils.RandomRange(30f / 255f, 60f / 255f), Utils.RandomRange(80f / 255f, 160f / 255f));
            }

            item.gameObject.SetActive(true);
            //for lamp light(parent)
            item.parent.gameObject.SetActive(true);
            //for all lamp, room, window(parent)
            item.parent.parent.gameObject.SetActive(true);

            //To activate "Enemy" and "Crew" children
            for (int i = 0; i < item.childCount; i++)
            {
                item.GetChild(i).gameObject.SetActive(true);
            }

            //we need to return color to the parent original color
            SpriteRenderer spr_parent = Parent.gameObject.GetComponent<SpriteRenderer>();
            if (spr_parent != null)
                spr_parent.color = Color.white;
        }
    }

    /// <summary>
    /// Public, so it can be called again after the values change. N0 groups thousands with no
    /// decimals in the current culture, for example 1234567 as 1,234,567.
    /// </summary>
    public void UpdateData()
    {
        Money.text = "$ " + GameConstants.Money.ToString("N0");
        AlienBlood.text = GameConstants.AlienBlood.ToString("N0");

        // The label's parent is hidden while that item is disabled.
        Helmet.transform.parent.gameObject.SetActive(GameConstants.isHelmetEnabled);
        // Shows current over capacity, where capacity adds the achievement bonus: Helmet 2,
        // HelmetSlot 3 and Helmet_Slot_Inc 1 give 2/4. Energy has no bonus term.
        Helmet.text = GameConstants.Helmet + "/" + (GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc);

        Katana.transform.parent.gameObject.SetActive(GameConstants.isKatanaEnabled);
        Katana.text = GameConstants.Katana + "/" + (GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc);

        Energy.transform.parent.gameObject.SetActive(GameConstants.isEnergyEnabled);
        Energy.text = GameConstants.Energy + "/" + GameConstants.EnergySlot;
    }

    /// <summary>
    /// Saves whenever this object is disabled, which includes leaving the scene through any of the
    /// LoadScene calls below.
    /// </summary>
    private void OnDisable()
    {
        SaveLoadData.SaveData();
    }

    private void LoadPlayersData()
    {
        var json = Resources.Load<TextAsset>("JsonData/Players");
        Players = JsonUtility.FromJson<Players>(json.text);
        if (Players == null)
            Utils.LOG_ERROR("Players data is empty");

        SaveLoadData.GetActivePlayer();
        FillPlayersLists();
    }

    private void FillPlayersLists()
    {
        // Bounded by both lengths, so extra players or extra buttons are left untouched.
        for (int i = 0; i < Players.PlayersList.Length && i < PlayersButtons.Length; i++)
        {
            PlayerItem p = PlayersButtons[i].GetComponent<PlayerItem>();
            p.Initialize(Players.PlayersList[i]);
        }
    }

    void Update()
    {
        // needShowTips is a one-time request: it is cleared when used, and ignored while Tips is
        // already open.
        if (GameConstants.Settings.needShowTips && !Tips.activeSelf)
        {
            GameConstants.Settings.needShowTips = false;
            Tips.SetActive(true);
        }

        // Escape quits the app only when neither the tips nor the gift window is open.
        if (Input.GetKeyDown(KeyCode.Escape) && !Tips.activeSelf && !giftWindow.activeSelf)
        {
            InitializeTTT.Instance.PlayDefaultButtonSound();
            Application.Quit();
        }
    }

    public void ShowShop()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        SceneManager.LoadScene("Shop");
    }

    public void ShowAchievements()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        SceneManager.LoadScene("Achievements");
    }

    public void ShowSettings()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        SceneManager.LoadScene("Settings");
    }

    public void ShowChallenge()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        SceneManager.LoadScene("Challenge");
    }

    public void ShowLeaderboard()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        SceneManager.LoadScene("Leaderboard");
    }

    public void StartGame()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        // Players who have not finished the tutorial get the tutorial prompt instead of a game.
        if (GameConstants.Tutorial.isComplete)
        {
            // Game data is cleared and the game counter raised before the scene loads;
            // TutorialSkip repeats these steps.
            GameConstants.ClearGameData();
            GameConstants.Statistics.GamesCntr += 1;
            SceneManager.LoadScene("Game");
        }
        else
        {
            StartTutorialWindow.SetActive(true);
        }
    }

    public void TutorialStart()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        GameConstants.Tutorial.Clear();
        GameConstants.ClearGameData();
        SceneManager.LoadScene("Tutorial");
    }

    public void TutorialSkip()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        InitializeTTT.Instance.UploadTutorialData(2, 0, 0, 0);
        // Marks the tutorial done and saves it at once, so later starts go straight to the game
        // through StartGame.
        GameConstants.Tutorial.isComplete = true;
        SaveLoadData.SaveTutorialProgress();
        GameConstants.ClearGameData();
        GameConstants.Statistics.GamesCntr += 1;
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Each of the three click handlers shows a popup with localized text under its own key.
    /// </summary>
    public void EnergyClick()
    {
        Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Main_Energy_Click"));
    }

    public void KatanaClick()
    {
        Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Main_Katana_Click"));
    }

    public void HelmetClick()
    {
        Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Main_Helmet_Click"));
    }
}
