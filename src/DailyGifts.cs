/*
 * Shows the daily gift button. It displays a clickable box when the saved data reports zero
 * minutes left, and otherwise a clock with an hours:minutes countdown. The state is rechecked
 * every few seconds. Taking the gift schedules the next one, credits money, saves, refreshes the
 * main menu and opens the gift window.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyGifts : MonoBehaviour {
	public GameObject Box;
	public GameObject Clock;
	public Text timeText;
	public GameObject giftWindow;
	int minutesLeft = 0;
	/// <summary>
	/// Seconds between rechecks of the gift timer.
	/// </summary>
	public const float UpdateTimeConst = 6.0f;
	float UpdateTime = 0.0f;

	void Awake () {
		UpdateTime = UpdateTimeConst;
		UpdateState();
	}

	void FixedUpdate () {
		// Inside FixedUpdate, Time.deltaTime gives the fixed step, so the countdown advances once
		// per physics step.
		UpdateTime -= Time.deltaTime;
		if (UpdateTime <= 0.0f) {
			UpdateTime = UpdateTimeConst;
			UpdateState();
		}
	}

	void ShowTime () {
		// Time left is in minutes, e.g. 125 shows as 02:05 (hours:minutes).
		int hours = minutesLeft / 60;
		int minutes = minutesLeft - hours * 60;
		timeText.text = string.Format("{0:D2}:{1:D2}", hours, minutes);
	}

	public void OnBoxclick() {
		ShowBox(false);
		FentaVo.SaveLoadData.SetNextDayGiftTime();
		FentaVo.SaveLoadData.UpdateDayGiftMoney();
		// UpdateDayGiftMoney runs first, so the credited amount is the updated value. The product
		// is truncated to int; for example, 100 * 1.5 * 2 gives 300.
		GameConstants.Money += (int)(GameConstants.DayGiftMoney * GameConstants.AchievementSkills.Money_Mult * GameConstants.Shop.MoneyMultiplier);
		FentaVo.SaveLoadData.SaveData();
		MainMenu.Instance.UpdateData();
		giftWindow.SetActive(true);
		UpdateState();
	}
	
	public void OnClockclick() {
		giftWindow.SetActive(true);
		GiftWindow gw = giftWindow.GetComponent<GiftWindow>();
		// The countdown text is only filled when the window carries a GiftWindow component.
		if (gw != null) gw.ShowClockText();
	}

	void ShowBox (bool show) {
		// The box is hidden by disabling its image and button rather than its object, and the
		// clock always takes the opposite state.
		Box.GetComponent<Image>().enabled = show;
		Box.GetComponent<Button>().enabled = show;
		Clock.SetActive (!show);
	}
	
	void UpdateState() {
		minutesLeft = FentaVo.SaveLoadData.GetDayGift();
		if (minutesLeft == 0) {
			ShowBox(true);
		}
		else {
			ShowBox(false);
			ShowTime();
		}
	}
}
