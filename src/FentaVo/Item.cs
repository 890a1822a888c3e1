/*
 * Runs a pickup that, once initialized, reacts to a trigger contact from an object named "Player"
 * or "Guard" and is then destroyed. Its ID picks the gain, and every gain is written to
 * GameConstants' static counters. A money pickup adds an amount worked out once in Initialize.
 * Katana, helmet and energy go through Collect. A box draws a weighted bonus from BonusBox data.
 * After the gain, GameUI is refreshed if one exists.
 */
using UnityEngine;

namespace FentaVo
{
	/// <summary>
	/// A pickup in a window. The hero (or its guard) takes it once on touch: its sound plays, the
	/// gain is made, the in-game screen updates and the pickup goes.
	/// </summary>
	public class Item : MonoBehaviour
	{
		/// <summary>
		/// Loaded from Resources on the first box opened, then kept for every Item.
		/// </summary>
		private static JsonClasses.BonusBox bonusBox;

		private JsonClasses.ItemParams itemParams;
		private int money;
		private bool isTaken;

		public void Initialize(JsonClasses.ItemParams itemParams)
		{
			this.itemParams = itemParams;
			// The same amount by which BuildingController.GetMoneyPrefab chose the prefab.
			money = MoneyValue(itemParams.Money);
			if (GameConstants.isCrazyMoney)
			{
				// The multiplier is applied once, at Initialize, so this pickup keeps its value
				// whether or not crazy money is still on when it is taken.
				money *= GameConstants.Shop.MoneyMultiplier2;
			}
		}

		private static int MoneyValue(int baseMoney)
		{
			// Money_Mult is scaled by ten and truncated, and the integer division comes last. For
			// example, base 10, Money_Mult 1.25 and shop multiplier 1 give (int)12.5 = 12, then
			// 10*12*1/10 = 12.
			return baseMoney * (int)(GameConstants.AchievementSkills.Money_Mult * 10) * GameConstants.Shop.MoneyMultiplier / 10;
		}

		private void OnTriggerEnter(Collider collider)
		{
			// A pickup that was never initialized ignores contacts.
			if (isTaken || itemParams == null)
				return;
			if (!collider.gameObject.name.Equals("Player") && !collider.gameObject.name.Equals("Guard"))
				return;
			// This is set before any effect because Destroy only takes effect later, so a second
			// contact in the meantime returns early.
			isTaken = true;
			InitializeTTT.Instance.PlaySound(itemParams.Sound);
			switch (itemParams.ID)
			{
				case "Money":
					AddMoney(money);
					ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, "Money", money, true);
					break;
				case "Katana":
					Collect(ref GameConstants.Katana, GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc,
						ref GameConstants.Statistics.KatanasCntr, ref GameConstants.OneGameStatistics.KatanasCntr);
					break;
				case "Helmet":
					Collect(ref GameConstants.Helmet, GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc,
						ref GameConstants.Statistics.HelmetCntr, ref GameConstants.OneGameStatistics.HelmetCntr);
					break;
				case "Energy":
					Collect(ref GameConstants.Energy, GameConstants.EnergySlot,
						ref GameConstants.Statistics.EnergyCntr, ref GameConstants.OneGameStatistics.EnergyCntr);
					break;
				case "AlienBlood":
					GameConstants.AlienBlood += GameConstants.Shop.AlienBloodMultiplier;
					GameConstants.OneGameStatistics.AlienBlood += GameConstants.Shop.AlienBloodMultiplier;
					break;
				case "Box":
					OpenBox();
					break;
			}
			if (GameUI.Instance != null)
			{
				GameUI.Instance.UpdateData();
			}
			Destroy(gameObject);
		}

		/// <summary>One more held, within the slots, counted in the statistics and the challenges.</summary>
		private void Collect(ref int held, int slots, ref int total, ref int oneGame)
		{
			// A full slot keeps its count, but the totals and the challenge still count the
			// pickup. For example, with 2 of 2 katanas held, Katana stays 2.
			if (held < slots)
				held++;
			total++;
			oneGame++;
			ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, itemParams.ID, 1, true);
		}

		private static void AddMoney(int value)
		{
			GameConstants.Money += value;
			GameConstants.OneGameStatistics.Money += value;
			GameConstants.Statistics.Money += value;
		}

		/// <summary>
		/// Draws one bonus by Possibility among those whose MinFloor the run has reached, and starts it.
		/// </summary>
		private void OpenBox()
		{
			if (bonusBox == null)
			{
				bonusBox = JsonUtility.FromJson<JsonClasses.BonusBox>(Resources.Load<TextAsset>("JsonData/BonusBox").text);
			}
			GameConstants.Statistics.BoxCntr++;
			// Only bonuses whose MinFloor the run has reached take part in the draw.
			float sum = 0;
			foreach (JsonClasses.BonusBoxParams p in bonusBox.bonusBoxList)
			{
				if (p.MinFloor <= GameConstants.MaxFloor)
					sum += p.Possibility;
			}
			float value = Utils.RandomRange(0f, sum);
			JsonClasses.BonusBoxParams bonus = null;
			// With open Possibilities 1 and 3, the sum is 4 and a draw of 2.5 leaves 1.5 after the
			// first and -1.5 after the second, which is picked. If the value never reaches zero,
			// the last open bonus stays picked.
			foreach (JsonClasses.BonusBoxParams p in bonusBox.bonusBoxList)
			{
				if (p.MinFloor > GameConstants.MaxFloor)
					continue;
				bonus = p;
				value -= p.Possibility;
				if (value <= 0)
					break;
			}
			// This is null only when no bonus is open yet.
			if (bonus == null)
				return;
			switch (bonus.ID)
			{
				case "CrazyMoney":
					GameConstants.isCrazyMoney = true;
					GameConstants.CrazyMoneyTime = bonus.Time;
					GameConstants.Statistics.CrazyMoneyCntr++;
					break;
				case "Shield":
					GameConstants.isGodModeShield = true;
					// The shop's shield time lengthens the bonus time.
					GameConstants.GodModeShieldTime = bonus.Time + GameConstants.Shop.ShieldTime;
					GameConstants.Statistics.GodModeCntr++;
					break;
				case "Guard":
					// Time is the number of falling hazards that come while the guard holds.
					GameConstants.isGodModeFalling = true;
					GameConstants.GuardModeCount = (int)bonus.Time;
					GameConstants.Statistics.GuardModeCntr++;
					break;
				case "BonusEnemies":
					GameConstants.BonusesEnemyCount = (int)bonus.Time;
					GameConstants.Statistics.EnemyBoxCntr++;
					break;
				case "Money":
					// Box money uses MoneyValue without the crazy-money multiplier and does not
					// check challenges.
					AddMoney(MoneyValue(bonus.Money));
					GameConstants.OneGameStatistics.MoneyBoxCntr++;
					break;
			}
			if (GameUI.Instance != null)
			{
				// GameUI localizes Name before showing it.
				GameUI.Instance.ShowBoxItem(bonus.Name);
			}
		}
	}
}
