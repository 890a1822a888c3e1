using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game screen of the Game scene: score, floor, money and items, the bar of time to the next
/// falling hazard, the pause window, bonus messages and achievement effects.
/// </summary>
public class GameUI : MonoBehaviour
{
    public static GameUI Instance { get; private set; }

    public Image progressBar;
    public Text Score;
    public Text Floor;
    public Text Money;
    public Text AlienBlood;
    public Text Katana;
    public Text Helmet;
    public Text Energy;
    public Text BoxItem;
    public GameObject PauseWindow;
    public Transform AchievementsStart;

    private const float BoxItemTime = 2f;
    private Coroutine hideBoxItem;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    private void Start()
    {
        UpdateData();
    }

    /// <summary>
    /// Also keeps the records: the best floor and score rise once the run passes them.
    /// </summary>
    public void UpdateData()
    {
        if (GameConstants.MaxFloor > GameConstants.BestFloor)
            GameConstants.BestFloor = GameConstants.MaxFloor;
        if (GameConstants.Score > GameConstants.BestScore)
            GameConstants.BestScore = GameConstants.Score;

        Score.text = GameConstants.Score.ToString("N0");
        Floor.text = (GameConstants.MaxFloor - 1).ToString();
        Money.text = "$ " + GameConstants.Money.ToString("N0");
        AlienBlood.text = GameConstants.AlienBlood.ToString("N0");

        Katana.transform.parent.gameObject.SetActive(GameConstants.isKatanaEnabled);
        Katana.text = GameConstants.Katana + "/" + (GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc);

        Helmet.transform.parent.gameObject.SetActive(GameConstants.isHelmetEnabled);
        Helmet.text = GameConstants.Helmet + "/" + (GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc);

        Energy.transform.parent.gameObject.SetActive(GameConstants.isEnergyEnabled);
        Energy.text = GameConstants.Energy + "/" + GameConstants.EnergySlot;
    }

    /// <summary>
    /// Stops the game and shows the pause window; the next call resumes it.
    /// </summary>
    public void OnPause()
    {
        bool pause = !PauseWindow.activeSelf;
        Time.timeScale = pause ? 0f : 1f;
        PauseWindow.SetActive(pause);
    }

    public void ShowBoxItem(string text)
    {
        ShowBoxItem(text, Color.white);
    }

    public void ShowBoxItem(string text, Color color)
    {
        BoxItem.text = LocalizationManager.GetLocalizedValue(text);
        BoxItem.color = color;
        BoxItem.gameObject.SetActive(true);
        if (hideBoxItem != null)
            StopCoroutine(hideBoxItem);
        hideBoxItem = StartCoroutine(HideBoxItem());
    }

    private IEnumerator HideBoxItem()
    {
        yield return new WaitForSeconds(BoxItemTime);
        BoxItem.gameObject.SetActive(false);
        hideBoxItem = null;
    }

    public void ShowAchievementEffect(string imagePath)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), AchievementsStart);
        go.GetComponent<AchievementEffect>().SetImagePath(imagePath);
    }
}
