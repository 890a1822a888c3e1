using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily gift window: opened after a gift it shows what the gift paid, opened from the clock it
/// shows the time left to the next gift.
/// </summary>
public class GiftWindow : MonoBehaviour
{
    public Text text;

    private void OnEnable()
    {
        int paid = (int)(GameConstants.DayGiftMoney * GameConstants.AchievementSkills.Money_Mult * GameConstants.Shop.MoneyMultiplier);
        text.text = string.Format(LocalizationManager.GetLocalizedValue("Gift_Paid"), paid.ToString("N0"));
    }

    public void ShowClockText()
    {
        int minutes = FentaVo.SaveLoadData.GetDayGift();
        text.text = string.Format(LocalizationManager.GetLocalizedValue("Gift_Time_Left"), minutes / 60, minutes % 60);
    }

    public void CloseWindow()
    {
        InitializeTTT.Instance.PlayDefaultButtonSound();
        gameObject.SetActive(false);
    }
}
