/*
 * Copies game state between the static GameConstants fields and the SPlayerPrefs key-value store,
 * writing booleans as 1 and 0. LoadData and SaveData cover most of the same keys. BestFloor,
 * BestScore and every Statistics entry except AppStartCntr carry Player.ID as a prefix, so each
 * character keeps its own records, while money, items, shop upgrades and settings are shared.
 * LoadData must read the active player first so those prefixed keys resolve. The daily gift
 * methods keep a local-midnight timestamp and a growing gift amount, and the order-count and
 * tutorial methods handle keys that SaveData does not write.
 */
using System;

namespace FentaVo
{
    public static class SaveLoadData
    {
        /// <summary>
        /// Writes the whole in-memory state and ends with a single SPlayerPrefs.Save.
        /// CalculateAchievements.Save runs before any achievement field is copied. The per-player
        /// keys use whatever Player.ID holds at call time, so changing the ID in memory before
        /// saving stores the current statistics under the new character.
        /// </summary>
        public static void SaveData()
        {
            CalculateAchievements.Save();
            SPlayerPrefs.SetString("InstallReferrer", GameConstants.InstallReferrer);
            SPlayerPrefs.SetInt("Money", GameConstants.Money);
            // Prefixed with Player.ID: for the default ID "Climber" the key becomes
            // "ClimberBestFloor".
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "BestFloor", GameConstants.BestFloor);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "BestScore", GameConstants.BestScore);
            SPlayerPrefs.SetInt("Katana", GameConstants.Katana);
            SPlayerPrefs.SetInt("Helmet", GameConstants.Helmet);
            SPlayerPrefs.SetInt("Energy", GameConstants.Energy);
            SPlayerPrefs.SetInt("AlienBlood", GameConstants.AlienBlood);
            SPlayerPrefs.SetInt("KatanaSlot", GameConstants.KatanaSlot);
            SPlayerPrefs.SetInt("HelmetSlot", GameConstants.HelmetSlot);
            SPlayerPrefs.SetInt("EnergySlot", GameConstants.EnergySlot);
            SPlayerPrefs.SetInt("isKatanaEnabled", GameConstants.isKatanaEnabled ? 1 : 0);
            SPlayerPrefs.SetInt("isHelmetEnabled", GameConstants.isHelmetEnabled ? 1 : 0);
            SPlayerPrefs.SetInt("isEnergyEnabled", GameConstants.isEnergyEnabled ? 1 : 0);
            SPlayerPrefs.SetInt("isTruckManShowed", GameConstants.isTruckManShowed ? 1 : 0);
            SPlayerPrefs.SetInt("isScosserShowed", GameConstants.isScosserShowed ? 1 : 0);
            SPlayerPrefs.SetFloat("DefaultEnergyTime", GameConstants.DefaultEnergyTime);
            SPlayerPrefs.SetFloat("Speed.DEFAULT_ENERGY_SPEED", GameConstants.Speed.DEFAULT_ENERGY_SPEED);
            SPlayerPrefs.SetInt("Shop.EnergyTime", GameConstants.Shop.EnergyTime);
            SPlayerPrefs.SetInt("Shop.ShieldTime", GameConstants.Shop.ShieldTime);
            SPlayerPrefs.SetInt("Shop.MoneyMultiplier", GameConstants.Shop.MoneyMultiplier);
            SPlayerPrefs.SetInt("Shop.MoneyMultiplier2", GameConstants.Shop.MoneyMultiplier2);
            SPlayerPrefs.SetInt("Shop.AlienBloodMultiplier", GameConstants.Shop.AlienBloodMultiplier);
            SPlayerPrefs.SetInt("Shop.RemoveAds", GameConstants.Shop.RemoveAds ? 1 : 0);
            // SetActivePlayer writes the active player, the two ordered flags, and again Money,
            // BuyNinja and BuyBuilder, and it calls Save part-way through this method. BuyNinja
            // and BuyBuilder are then written a second time just below with the same values.
            SetActivePlayer();
            SPlayerPrefs.SetInt("DeadCntr", GameConstants.Achievements.DeadCntr);
            SPlayerPrefs.SetInt("ManCntr", GameConstants.Achievements.ManCntr);
            SPlayerPrefs.SetInt("TitsCntr", GameConstants.Achievements.TitsCntr);
            SPlayerPrefs.SetInt("CatCntr", GameConstants.Achievements.CatCntr);
            SPlayerPrefs.SetInt("BrickCntr", GameConstants.Achievements.BrickCntr);
            SPlayerPrefs.SetInt("BottleCntr", GameConstants.Achievements.BottleCntr);
            SPlayerPrefs.SetInt("WFPotCntr", GameConstants.Achievements.WFPotCntr);
            SPlayerPrefs.SetInt("FirstKatana", GameConstants.Achievements.FirstKatana ? 1 : 0);
            SPlayerPrefs.SetInt("FirstHelmet", GameConstants.Achievements.FirstHelmet ? 1 : 0);
            SPlayerPrefs.SetInt("FirstBlood", GameConstants.Achievements.FirstBlood ? 1 : 0);
            SPlayerPrefs.SetInt("FirstDestroy", GameConstants.Achievements.FirstDestroy ? 1 : 0);
            SPlayerPrefs.SetInt("TutorialFinished", GameConstants.Achievements.TutorialFinished ? 1 : 0);
            SPlayerPrefs.SetInt("BuyNinja", GameConstants.Achievements.BuyNinja ? 1 : 0);
            SPlayerPrefs.SetInt("BuyBuilder", GameConstants.Achievements.BuyBuilder ? 1 : 0);
            SPlayerPrefs.SetInt("SuperPlayer", GameConstants.Achievements.SuperPlayer ? 1 : 0);
            // AppStartCntr has no Player.ID prefix, unlike the statistics that follow, so it
            // counts starts across all characters.
            SPlayerPrefs.SetInt("Statistics.AppStartCntr", GameConstants.Statistics.AppStartCntr);
            // GameTime is the only float statistic and, like every Statistics entry below, is
            // stored per player.
            SPlayerPrefs.SetFloat(GameConstants.Player.ID + "Statistics.GameTime", GameConstants.Statistics.GameTime);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.Money", GameConstants.Statistics.Money);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.GamesCntr", GameConstants.Statistics.GamesCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.TotalFloors", GameConstants.Statistics.TotalFloors);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.KatanasCntr", GameConstants.Statistics.KatanasCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.HelmetCntr", GameConstants.Statistics.HelmetCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.EnergyCntr", GameConstants.Statistics.EnergyCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.BoxCntr", GameConstants.Statistics.BoxCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.GodModeCntr", GameConstants.Statistics.GodModeCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.GuardModeCntr", GameConstants.Statistics.GuardModeCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.EnemyBoxCntr", GameConstants.Statistics.EnemyBoxCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.InventoryCntr", GameConstants.Statistics.InventoryCntr);
            SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.CrazyMoneyCntr", GameConstants.Statistics.CrazyMoneyCntr);
            SPlayerPrefs.SetInt("Settings.isDebug", GameConstants.Settings.isDebug ? 1 : 0);
            SPlayerPrefs.SetInt("Settings.isMusicOn", GameConstants.Settings.isMusicOn ? 1 : 0);
            SPlayerPrefs.SetInt("Settings.isPushNotificationOn", GameConstants.Settings.isPushNotificationOn ? 1 : 0);
            SPlayerPrefs.SetInt("Settings.isSfxOn", GameConstants.Settings.isSfxOn ? 1 : 0);
            SPlayerPrefs.SetInt("Settings.isTipsOn", GameConstants.Settings.isTipsOn ? 1 : 0);
            SPlayerPrefs.SetString("Settings.Name", GameConstants.Settings.Name);
            SPlayerPrefs.SetString("Settings.Language", GameConstants.Settings.Language);
            SPlayerPrefs.SetInt("Challenges.lastLevel", GameConstants.Challenges.lastLevel);
            SPlayerPrefs.SetInt("Challenges.lastCompleted", GameConstants.Challenges.lastCompleted);
            // The same "DayGiftMoney" key as GetDayGift and UpdateDayGiftMoney use.
            SPlayerPrefs.SetInt("DayGiftMoney", GameConstants.DayGiftMoney);
            SPlayerPrefs.SetFloat("AchievementSkills.Money_Mult", GameConstants.AchievementSkills.Money_Mult);
            SPlayerPrefs.SetFloat("AchievementSkills.Score_Mult", GameConstants.AchievementSkills.Score_Mult);
            SPlayerPrefs.SetInt("AchievementSkills.Katana_Slot_Inc", GameConstants.AchievementSkills.Katana_Slot_Inc);
            SPlayerPrefs.SetInt("AchievementSkills.Helmet_Slot_Inc", GameConstants.AchievementSkills.Helmet_Slot_Inc);
            SPlayerPrefs.Save();
        }

        /// <summary>
        /// With nothing stored, the active player index is 0 and the ID is "Climber", which then
        /// becomes the prefix for all per-player keys.
        /// </summary>
        public static void GetActivePlayer()
        {
            GameConstants.ActivePlayer = SPlayerPrefs.GetInt("ActivePlayer", 0);
            GameConstants.Player.ID = SPlayerPrefs.GetString("ActivePlayerID", "Climber");
        }

        /// <summary>
        /// Persists the character choice and purchase state with an immediate Save, so a switch is
        /// kept even if SaveData is never called. LoadData re-reads ActivePlayerID from storage, so
        /// a Player.ID set only in memory is lost on the next load unless this runs first. The
        /// ordered flags are written only here.
        /// </summary>
        public static void SetActivePlayer()
        {
            SPlayerPrefs.SetInt("ActivePlayer", GameConstants.ActivePlayer);
            SPlayerPrefs.SetString("ActivePlayerID", GameConstants.Player.ID);
            SPlayerPrefs.SetInt("isNinjaOrdered", GameConstants.isNinjaOrdered ? 1 : 0);
            SPlayerPrefs.SetInt("isBuilderOrdered", GameConstants.isBuilderOrdered ? 1 : 0);
            SPlayerPrefs.SetInt("Money", GameConstants.Money);
            SPlayerPrefs.SetInt("BuyNinja", GameConstants.Achievements.BuyNinja ? 1 : 0);
            SPlayerPrefs.SetInt("BuyBuilder", GameConstants.Achievements.BuyBuilder ? 1 : 0);
            SPlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the counter from storage instead of GameConstants, so the count is right even
        /// before LoadData runs, then saves at once. Example: a stored 4 becomes 5 in both memory
        /// and storage.
        /// </summary>
        public static void IncreaseAppStartCntr()
        {
            GameConstants.Statistics.AppStartCntr = SPlayerPrefs.GetInt("Statistics.AppStartCntr", 0);
            GameConstants.Statistics.AppStartCntr++;
            SPlayerPrefs.SetInt("Statistics.AppStartCntr", GameConstants.Statistics.AppStartCntr);
            SPlayerPrefs.Save();
        }

        /// <summary>
        /// Returns 0 when a gift is available, otherwise the minutes until local midnight. A first
        /// run (no stored time) returns 0; the clock starts when the gift is claimed.
        /// </summary>
        public static int GetDayGift()
        {
            // If the LastGiftTime string is malformed, Convert.ToInt64 throws and the empty catch
            // swallows it. DayGiftMoney has already been read by then, but LastGiftTime keeps its
            // previous in-memory value, so the checks below use that value.
            try
            {
                GameConstants.DayGiftMoney = SPlayerPrefs.GetInt("DayGiftMoney", 0);
                GameConstants.LastGiftTime = Convert.ToInt64(SPlayerPrefs.GetString("LastGiftTime", "0"));
            }
            catch
            {
            }
            if (GameConstants.LastGiftTime == 0L)
            {
                return 0;
            }
            // The stored time is always a local midnight (see SetNextDayGiftTime), and the cast
            // drops partial days, so the gift opens at the next midnight. A gift claimed at 15:00
            // is stored as 00:00 that day and becomes available from 00:00 the following day.
            if ((int)DateTime.Now.Subtract(DateTime.FromBinary(GameConstants.LastGiftTime)).TotalDays >= 1)
            {
                return 0;
            }
            // Minutes left until midnight: at 22:30 this is 1440 - (22 * 60 + 30) = 90.
            int minutesLeft = 1440 - (DateTime.Now.Hour * 60 + DateTime.Now.Minute);
            // Only exactly 00:00 on the claim day gives 1440, which is lowered to 1439. The
            // waiting value therefore ranges from 1 to 1439 and never collides with the 0 that
            // means a gift is available.
            if (minutesLeft == 1440)
            {
                minutesLeft--;
            }
            return minutesLeft;
        }

        /// <summary>
        /// Stores today's local midnight rather than the current time. It is written as the decimal
        /// string of DateTime.ToBinary, the form GetDayGift parses back with Convert.ToInt64 and
        /// DateTime.FromBinary.
        /// </summary>
        public static void SetNextDayGiftTime()
        {
            DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            SPlayerPrefs.SetString("LastGiftTime", today.ToBinary().ToString());
            SPlayerPrefs.Save();
        }

        /// <summary>
        /// Adds to the stored gift amount instead of replacing it, reloading the amount from
        /// storage first and saving right away. CalculateAchievements.Calculate runs before
        /// AchievementSkills.Money_Mult is read, so whatever it sets is included in the increment.
        /// </summary>
        public static void UpdateDayGiftMoney()
        {
            GameConstants.DayGiftMoney = SPlayerPrefs.GetInt("DayGiftMoney", 0);
            CalculateAchievements.Calculate(string.Empty);
            // The float product is truncated before the shop multiplier is applied. Money_Mult
            // 1.25 with MoneyMultiplier 2 adds 1250 * 2 = 2500, and Money_Mult 1.0005 gives 1000,
            // not 1000.5.
            GameConstants.DayGiftMoney += (int)(1000f * GameConstants.AchievementSkills.Money_Mult) * GameConstants.Shop.MoneyMultiplier;
            SPlayerPrefs.SetInt("DayGiftMoney", GameConstants.DayGiftMoney);
            SPlayerPrefs.Save();
        }

        /// <summary>
        /// Tutorial flags have their own keys and are written only here, while LoadData reads them.
        /// SaveData does not include them, and this method does not call SPlayerPrefs.Save itself.
        /// </summary>
        public static void SaveTutorialProgress()
        {
            SPlayerPrefs.SetInt("Tutorial.isComplete", GameConstants.Tutorial.isComplete ? 1 : 0);
            SPlayerPrefs.SetInt("Tutorial.isStep1Complete", GameConstants.Tutorial.isStep1Complete ? 1 : 0);
            SPlayerPrefs.SetInt("Tutorial.isStep2Complete", GameConstants.Tutorial.isStep2Complete ? 1 : 0);
            SPlayerPrefs.SetInt("Tutorial.isStep3Complete", GameConstants.Tutorial.isStep3Complete ? 1 : 0);
            SPlayerPrefs.SetInt("Tutorial.isStep4Complete", GameConstants.Tutorial.isStep4Complete ? 1 : 0);
            SPlayerPrefs.SetInt("Tutorial.isStep5Complete", GameConstants.Tutorial.isStep5Complete ? 1 : 0);
            SPlayerPrefs.SetInt("Tutorial.isStep6Complete", GameConstants.Tutorial.isStep6Complete ? 1 : 0);
        }

        /// <summary>
        /// Returns -1 when no count has been saved for this ID, which lets callers tell an ID with
        /// no stored count from a stored 0. The key is "ordedCount." followed by the ID.
        /// </summary>
        public static int LoadOrderCountData(string ID)
        {
            return SPlayerPrefs.GetInt("ordedCount." + ID, -1);
        }

        /// <summary>
        /// Writes and flushes in one step, separately from SaveData.
        /// </summary>
        public static void SaveOrderCountData(string ID, int data)
        {
            SPlayerPrefs.SetInt("ordedCount." + ID, data);
            SPlayerPrefs.Save();
        }

        /// <summary>
        /// Fills GameConstants from storage and gives a default for any key never written. Most
        /// values default to zero or false. The four sound, tips and notification settings default
        /// to true, the shop multipliers and the Money_Mult and Score_Mult skills to 1, and
        /// Challenges.lastLevel to 1.
        /// </summary>
        public static void LoadData()
        {
            // Must come first, because the BestFloor, BestScore and Statistics keys below are
            // built from the Player.ID it loads.
            GetActivePlayer();
            GameConstants.InstallReferrer = SPlayerPrefs.GetString("InstallReferrer", string.Empty);
            GameConstants.Money = SPlayerPrefs.GetInt("Money", 0);
            GameConstants.BestFloor = SPlayerPrefs.GetInt(GameConstants.Player.ID + "BestFloor", 0);
            GameConstants.BestScore = SPlayerPrefs.GetInt(GameConstants.Player.ID + "BestScore", 0);
            GameConstants.Katana = SPlayerPrefs.GetInt("Katana", 0);
            GameConstants.Helmet = SPlayerPrefs.GetInt("Helmet", 0);
            GameConstants.Energy = SPlayerPrefs.GetInt("Energy", 0);
            GameConstants.AlienBlood = SPlayerPrefs.GetInt("AlienBlood", 0);
            GameConstants.KatanaSlot = SPlayerPrefs.GetInt("KatanaSlot", 0);
            GameConstants.HelmetSlot = SPlayerPrefs.GetInt("HelmetSlot", 0);
            GameConstants.EnergySlot = SPlayerPrefs.GetInt("EnergySlot", 0);
            GameConstants.isKatanaEnabled = SPlayerPrefs.GetInt("isKatanaEnabled", 0) != 0;
            GameConstants.isHelmetEnabled = SPlayerPrefs.GetInt("isHelmetEnabled", 0) != 0;
            GameConstants.isEnergyEnabled = SPlayerPrefs.GetInt("isEnergyEnabled", 0) != 0;
            GameConstants.isTruckManShowed = SPlayerPrefs.GetInt("isTruckManShowed", 0) != 0;
            GameConstants.isScosserShowed = SPlayerPrefs.GetInt("isScosserShowed", 0) != 0;
            // A stored 0 is treated like a missing value and replaced with the default, so energy
            // time and speed never load as zero. Example: a saved 0f DefaultEnergyTime loads as
            // 5f.
            GameConstants.DefaultEnergyTime = SPlayerPrefs.GetFloat("DefaultEnergyTime", 5f);
            if (GameConstants.DefaultEnergyTime == 0f)
            {
                GameConstants.DefaultEnergyTime = 5f;
            }
            GameConstants.Speed.DEFAULT_ENERGY_SPEED = SPlayerPrefs.GetFloat("Speed.DEFAULT_ENERGY_SPEED", 210f);
            if (GameConstants.Speed.DEFAULT_ENERGY_SPEED == 0f)
            {
                GameConstants.Speed.DEFAULT_ENERGY_SPEED = 210f;
            }
            GameConstants.Shop.EnergyTime = SPlayerPrefs.GetInt("Shop.EnergyTime", 0);
            GameConstants.Shop.ShieldTime = SPlayerPrefs.GetInt("Shop.ShieldTime", 0);
            GameConstants.Shop.MoneyMultiplier = SPlayerPrefs.GetInt("Shop.MoneyMultiplier", 1);
            GameConstants.Shop.MoneyMultiplier2 = SPlayerPrefs.GetInt("Shop.MoneyMultiplier2", 1);
            GameConstants.Shop.AlienBloodMultiplier = SPlayerPrefs.GetInt("Shop.AlienBloodMultiplier", 1);
            GameConstants.Shop.RemoveAds = SPlayerPrefs.GetInt("Shop.RemoveAds", 0) != 0;
            // These two flags are written by SetActivePlayer, which SaveData calls.
            GameConstants.isNinjaOrdered = SPlayerPrefs.GetInt("isNinjaOrdered", 0) != 0;
            GameConstants.isBuilderOrdered = SPlayerPrefs.GetInt("isBuilderOrdered", 0) != 0;
            GameConstants.Achievements.DeadCntr = SPlayerPrefs.GetInt("DeadCntr", 0);
            GameConstants.Achievements.ManCntr = SPlayerPrefs.GetInt("ManCntr", 0);
            GameConstants.Achievements.TitsCntr = SPlayerPrefs.GetInt("TitsCntr", 0);
            GameConstants.Achievements.CatCntr = SPlayerPrefs.GetInt("CatCntr", 0);
            GameConstants.Achievements.BrickCntr = SPlayerPrefs.GetInt("BrickCntr", 0);
            GameConstants.Achievements.BottleCntr = SPlayerPrefs.GetInt("BottleCntr", 0);
            GameConstants.Achievements.WFPotCntr = SPlayerPrefs.GetInt("WFPotCntr", 0);
            GameConstants.Achievements.FirstKatana = SPlayerPrefs.GetInt("FirstKatana", 0) != 0;
            GameConstants.Achievements.FirstHelmet = SPlayerPrefs.GetInt("FirstHelmet", 0) != 0;
            GameConstants.Achievements.FirstBlood = SPlayerPrefs.GetInt("FirstBlood", 0) != 0;
            GameConstants.Achievements.FirstDestroy = SPlayerPrefs.GetInt("FirstDestroy", 0) != 0;
            GameConstants.Achievements.TutorialFinished = SPlayerPrefs.GetInt("TutorialFinished", 0) != 0;
            GameConstants.Achievements.BuyNinja = SPlayerPrefs.GetInt("BuyNinja", 0) != 0;
            GameConstants.Achievements.BuyBuilder = SPlayerPrefs.GetInt("BuyBuilder", 0) != 0;
            GameConstants.Achievements.SuperPlayer = SPlayerPrefs.GetInt("SuperPlayer", 0) != 0;
            GameConstants.Statistics.GameTime = SPlayerPrefs.GetFloat(GameConstants.Player.ID + "Statistics.GameTime", 0f);
            GameConstants.Statistics.Money = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.Money", 0);
            GameConstants.Statistics.GamesCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.GamesCntr", 0);
            GameConstants.Statistics.TotalFloors = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.TotalFloors", 0);
            GameConstants.Statistics.KatanasCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.KatanasCntr", 0);
            GameConstants.Statistics.HelmetCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.HelmetCntr", 0);
            GameConstants.Statistics.EnergyCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.EnergyCntr", 0);
            GameConstants.Statistics.BoxCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.BoxCntr", 0);
            GameConstants.Statistics.GodModeCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.GodModeCntr", 0);
            GameConstants.Statistics.GuardModeCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.GuardModeCntr", 0);
            GameConstants.Statistics.EnemyBoxCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.EnemyBoxCntr", 0);
            GameConstants.Statistics.InventoryCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.InventoryCntr", 0);
            GameConstants.Statistics.CrazyMoneyCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.CrazyMoneyCntr", 0);
            GameConstants.Tutorial.isComplete = SPlayerPrefs.GetInt("Tutorial.isComplete", 0) != 0;
            GameConstants.Tutorial.isStep1Complete = SPlayerPrefs.GetInt("Tutorial.isStep1Complete", 0) != 0;
            GameConstants.Tutorial.isStep2Complete = SPlayerPrefs.GetInt("Tutorial.isStep2Complete", 0) != 0;
            GameConstants.Tutorial.isStep3Complete = SPlayerPrefs.GetInt("Tutorial.isStep3Complete", 0) != 0;
            GameConstants.Tutorial.isStep4Complete = SPlayerPrefs.GetInt("Tutorial.isStep4Complete", 0) != 0;
            GameConstants.Tutorial.isStep5Complete = SPlayerPrefs.GetInt("Tutorial.isStep5Complete", 0) != 0;
            GameConstants.Tutorial.isStep6Complete = SPlayerPrefs.GetInt("Tutorial.isStep6Complete", 0) != 0;
            // Not read from storage: debug mode always starts off, even though SaveData writes the
            // flag.
            GameConstants.Settings.isDebug = false;
            GameConstants.Settings.isMusicOn = SPlayerPrefs.GetInt("Settings.isMusicOn", 1) != 0;
            GameConstants.Settings.isSfxOn = SPlayerPrefs.GetInt("Settings.isSfxOn", 1) != 0;
            GameConstants.Settings.isTipsOn = SPlayerPrefs.GetInt("Settings.isTipsOn", 1) != 0;
            GameConstants.Settings.isPushNotificationOn = SPlayerPrefs.GetInt("Settings.isPushNotificationOn", 1) != 0;
            GameConstants.Settings.Name = SPlayerPrefs.GetString("Settings.Name", string.Empty);
            GameConstants.Settings.Language = SPlayerPrefs.GetString("Settings.Language", string.Empty);
            GameConstants.Challenges.lastLevel = SPlayerPrefs.GetInt("Challenges.lastLevel", 1);
            GameConstants.Challenges.lastCompleted = SPlayerPrefs.GetInt("Challenges.lastCompleted", 0);
            // LastGiftTime is not loaded here; GetDayGift reads it when needed.
            GameConstants.DayGiftMoney = SPlayerPrefs.GetInt("DayGiftMoney", 0);
            GameConstants.AchievementSkills.Money_Mult = SPlayerPrefs.GetFloat("AchievementSkills.Money_Mult", 1f);
            GameConstants.AchievementSkills.Score_Mult = SPlayerPrefs.GetFloat("AchievementSkills.Score_Mult", 1f);
            GameConstants.AchievementSkills.Katana_Slot_Inc = SPlayerPrefs.GetInt("AchievementSkills.Katana_Slot_Inc", 0);
            GameConstants.AchievementSkills.Helmet_Slot_Inc = SPlayerPrefs.GetInt("AchievementSkills.Helmet_Slot_Inc", 0);
        }
    }
}
