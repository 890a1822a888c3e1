/*
 * Holds the game's mutable global state as public static fields, grouped into nested static
 * classes by area (settings, tutorial, shop, lifetime and per-run statistics, the selected
 * character, screen constants), so any script can read or write them without an instance. Most
 * groups have a Clear method that puts their fields back to their starting values. ResetGameData
 * wipes long-term progress: it zeroes the top-level counters and purchases, calls the group Clear
 * methods, and ends by calling ClearGameData. ClearGameData alone resets only what belongs to a
 * single run, such as score, timers, god-mode flags and revive counts, and leaves money, best
 * results and purchases as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameConstants
{
	/// <summary>
	/// Starts empty and is never cleared by ResetGameData or ClearGameData, so its entries last for
	/// the whole process.
	/// </summary>
	public static Dictionary<string, AudioClip> SoundsDictionary = new Dictionary<string, AudioClip>();
	public static string DefaultInstallReferrer = "utm_source=google-play&utm_medium=organic";
	/// <summary>
	/// Starts as null rather than as DefaultInstallReferrer, and no reset method touches either
	/// field.
	/// </summary>
	public static string InstallReferrer;

	public static float SlowUpdateTime = 0.2f;
	
	public static int DefaultFloor = 8;
	/// <summary>
	/// Static initializers run in textual order, so DefaultFloor is already 8 here and this copies
	/// 8; a later change to DefaultFloor reaches MaxGeneratedFloor only when ClearGameData runs.
	/// </summary>
	public static int MaxGeneratedFloor = DefaultFloor;
	public static int MaxFloor = 1;
	/// <summary>
	/// Starts at 1, but ResetGameData sets it to 0, and ClearGameData leaves it alone, so it
	/// carries over between runs.
	/// </summary>
	public static int BestFloor = 1;
	
	/// <summary>
	/// ClearGameData writes the literal 5 back rather than reading this initializer, so changing
	/// the start value means changing both places.
	/// </summary>
	public static int FirstFloor = 5;
	/// <summary>
	/// Emptied at the start of every run by ClearGameData.
	/// </summary>
	public static Dictionary<string,bool> EnemyRules = new Dictionary<string, bool>();

	public static class Settings {
        public static bool isDebug;
		public static bool needShowTips;

		/// <summary>
		/// Restores the same values as the field initializers below; needShowTips is not reset here
		/// and keeps whatever it held.
		/// </summary>
		public static void Clear() {
			isDebug = false;
			isMusicOn = true;
			isSfxOn = true;
			isTipsOn = true;
            isPushNotificationOn = true;
            Name = string.Empty;
			Language	= string.Empty;
		}
		public static bool isMusicOn = true;
		public static bool isSfxOn = true;
		public static bool isTipsOn = true;
        public static bool isPushNotificationOn = true;
        public static string Name = string.Empty;
		public static string Language = string.Empty;
	}

	public static class Challenges{
		/// <summary>
		/// ResetGameData sets lastLevel back to 1 and lastCompleted back to 0 through Clear.
		/// </summary>
		public static int lastLevel = 1;
		public static int lastCompleted = 0;
		public static Dictionary<int,List<JsonClasses.Challenge>> AllChallenges = new Dictionary<int,List<JsonClasses.Challenge>>();
		public static List<JsonClasses.Challenge> ActiveChallenges = new List<JsonClasses.Challenge>();
		/// <summary>
		/// Clear empties the existing collections instead of replacing them, so any code holding a
		/// reference to AllChallenges or ActiveChallenges sees them empty too.
		/// </summary>
		public static void Clear(){
			lastLevel = 1;
			lastCompleted = 0;
			AllChallenges.Clear();
			ActiveChallenges.Clear();
		}
	}
	
	public static class Leaderboard {

		/// <summary>
		/// The leaderboard enums start at 1, so a default (zero) value of these types matches none
		/// of their members.
		/// </summary>
		public enum LOCATION {
			World = 1,
			Country = 2,
			City = 3
		}
		public enum ACTIVE_PLAYER {
			Climber = 1,
			Ninja = 2,
			Builder = 3
		}
		public enum TIME {
			All = 1,
			Month = 2,
			Week = 3
		}
        /// <summary>
        /// These three selections are not reset by any method in this class; this ActivePlayer is
        /// separate from the top-level int ActivePlayer.
        /// </summary>
        public static ACTIVE_PLAYER ActivePlayer = ACTIVE_PLAYER.Climber;
        public static LOCATION Location = LOCATION.Country;
		public static TIME time = TIME.Month;
	}
	
	public static class Tutorial {
		public static bool isComplete;
		public static bool isPaused;
		public static bool isTouchDisabled;
		public static bool isEnemyOut = true;
		public static bool isStep1Complete;
		public static bool isStep2Complete;
		public static bool isStep3Complete;
		public static bool isStep4Complete;	
		public static bool isStep5Complete;
		public static bool isStep6Complete;
		public static bool isStep7Complete;
		public static bool isStep8Complete;	

		public static bool isRedLine;
		public static int currentStep;
		public static float totalTime;
		public static int deadCntd;
		/// <summary>
		/// Returns the tutorial to a not-started state: every step flag false, counters and timer
		/// zero, isEnemyOut back to true.
		/// </summary>
		public static void Clear() {
			isComplete				= false;
			isPaused				= false;
			isTouchDisabled			= false;
			isEnemyOut				= true;
			isStep1Complete			= false;
			isStep2Complete			= false;
			isStep3Complete			= false;
			isStep4Complete			= false;
			isStep5Complete			= false;
			isStep6Complete			= false;
			isStep7Complete			= false;
			isStep8Complete			= false;	
			
			isRedLine				= false;
			currentStep				= 0;
			totalTime				= 0;
			deadCntd				= 0;	
        }
        /// <summary>
        /// Marks every step done and clears the pause and touch blocks, but leaves currentStep,
        /// totalTime and deadCntd as they were.
        /// </summary>
        public static void Finish()
        {
            isComplete = true;
            isPaused = false;
            isTouchDisabled = false;
            isEnemyOut = true;
            isStep1Complete = true;
            isStep2Complete = true;
            isStep3Complete = true;
            isStep4Complete = true;
            isStep5Complete = true;
            isStep6Complete = true;
            isStep7Complete = true;
            isStep8Complete = true;

            isRedLine = false;
        }

    }
    
	/// <summary>
	/// Lifetime achievement progress; only ResetGameData clears it, through Clear, so it survives
	/// ordinary runs.
	/// </summary>
	public static class Achievements {
		public static int DeadCntr		= 0;
		public static int ManCntr;
		public static int TitsCntr;
		public static int CatCntr;
		public static int BrickCntr;
		public static int BottleCntr;
		public static int WFPotCntr;
		public static bool FirstKatana;
		public static bool FirstHelmet;
		public static bool FirstBlood;
		public static bool FirstDestroy;
		public static bool TutorialFinished;
		public static bool BuyNinja;
		public static bool BuyBuilder;
		public static bool SuperPlayer;
		public static void Clear() {
            DeadCntr = 0;
			ManCntr = 0;
			TitsCntr = 0;
			CatCntr = 0;
			BrickCntr = 0;
			BottleCntr = 0;
			WFPotCntr = 0;
			FirstKatana = false;
			FirstHelmet = false;
			FirstBlood = false;
			FirstDestroy = false;
			TutorialFinished = false;
			BuyNinja = false;
			BuyBuilder = false;
			SuperPlayer = false;
		}
	}
	
	/// <summary>
	/// Clear puts the three multipliers back to 1 rather than 0, and zeroes the two time values and
	/// the RemoveAds flag.
	/// </summary>
	public static class Shop {
		public static int MoneyMultiplier	= 1;
		public static int MoneyMultiplier2	= 1;
		public static int AlienBloodMultiplier = 1;
		public static int EnergyTime;
		public static int ShieldTime;
		public static bool RemoveAds;
		
		public static void Clear() {
			EnergyTime			= 0;
			ShieldTime			= 0;
            MoneyMultiplier = 1;
            MoneyMultiplier2 = 1;
			AlienBloodMultiplier = 1;
			RemoveAds			= false;
		}
	}
	
	/// <summary>
	/// Counters for the current run only; ClearGameData clears them, including AlienBlood, at every
	/// run reset.
	/// </summary>
	public static class OneGameStatistics {
		public static float GameTime = 0;
		public static int Money;
		public static int AlienBlood;
		public static int KatanasCntr;
		public static int HelmetCntr;
		public static int MoneyBoxCntr;
		public static int SurpriseBoxCntr;
		public static int EnergyCntr;
		public static int ManCntr;
		public static int TitsCntr;
		public static int CatCntr;
		public static int BrickCntr;
		public static int BottleCntr;
		public static int WFPotCntr;
		public static void Clear() {
            GameTime				= 0;
			Money					= 0;
			KatanasCntr				= 0;
			HelmetCntr				= 0;
			MoneyBoxCntr			= 0;
			SurpriseBoxCntr			= 0;
			EnergyCntr				= 0;
			ManCntr					= 0;
			TitsCntr				= 0;
			CatCntr					= 0;
			BrickCntr				= 0;
			BottleCntr				= 0;
			WFPotCntr				= 0;
			AlienBlood				= 0;
        }
	}

	/// <summary>
	/// Lifetime totals, cleared only by ResetGameData, which also sets AppStartCntr back to 0.
	/// </summary>
	public static class Statistics {
		public static int AppStartCntr = 0;
		public static float GameTime;
		public static int Money;
		public static int GamesCntr;
		public static int TotalFloors;
		public static int KatanasCntr;
		public static int HelmetCntr;
		public static int EnergyCntr;
		public static int BoxCntr;
		public static int GodModeCntr;
		public static int GuardModeCntr;
		public static int EnemyBoxCntr;
		public static int InventoryCntr;
		public static int CrazyMoneyCntr;
		public static void Clear() {
			AppStartCntr			= 0;
			GameTime				= 0;
			Money					= 0;
			GamesCntr				= 0;
			TotalFloors				= 0;
			KatanasCntr				= 0;
			HelmetCntr				= 0;
			EnergyCntr				= 0;
			BoxCntr					= 0;
			GodModeCntr				= 0;
			GuardModeCntr			= 0;
			EnemyBoxCntr			= 0;
			InventoryCntr			= 0;
			CrazyMoneyCntr			= 0;
        }
	}
    
	/// <summary>
	/// Clear restores both multipliers to 1f and both slot increments to 0.
	/// </summary>
	public static class AchievementSkills {
		public static float Money_Mult = 1f;
		public static float Score_Mult = 1f;
		public static int Katana_Slot_Inc;
		public static int Helmet_Slot_Inc;
		public static void Clear() {
			Money_Mult				= 1f;
			Score_Mult				= 1f;
			Katana_Slot_Inc			= 0;
			Helmet_Slot_Inc			= 0;
        }
	}
    
	/// <summary>
	/// Reset together with the other long-term groups by ResetGameData, not per run.
	/// </summary>
	public static class Cheats {
		public static int EnergyPossibility = 0;
		public static int BoxPossibility;
		public static bool GodMode;
		public static void Clear() {			
			GodMode					= false;
			EnergyPossibility		= 0;
			BoxPossibility			= 0;
        }
	}
    
	/// <summary>
	/// ClearGameData zeroes only ENERGY_SPEED; DEFAULT_ENERGY_SPEED and DEFAULT_SPEED keep their
	/// values across every reset.
	/// </summary>
	public static class Speed {
		public static float ENERGY_SPEED;
		public static float DEFAULT_ENERGY_SPEED;
		public static float DEFAULT_SPEED = 0;
	}

	/// <summary>
	/// No reset method touches these weather values, so they keep their state for the whole
	/// process.
	/// </summary>
	public static class Weather {
        public static bool isShadowEnabled = true;
        public static float TimeToChange = 5;
        public static bool isLeftDirection = false;
        public static float TimeStart = 0;
    }
	
	/// <summary>
	/// A flat copy of the selected character's PlayerParams, filled by Set, so other code can read
	/// the values without holding the params object.
	/// </summary>
	public static class Player {
        public static string ID;
        public static bool IsKatanaEnabled = false;
        public static bool IsHelmetEnabled = false;
        public static JsonClasses.PlayerParams.PLAYER_TYPE PlayerType = JsonClasses.PlayerParams.PLAYER_TYPE.Default;
        public static string Prefab;
        public static string WalkAnimator;
        public static string KatanaAnimator;
        public static string KatanaHelmet;
        public static string HelmetAnimator;
        public static string CutAnimator;
        public static string CutHelmetAnimator;
        public static int WalkAnimatorMin;
        public static int WalkAnimatorMax;
        public static int CutAnimatorMin;
        public static int CutAnimatorMax;
		public static float[] BoxCollider;
        public static string Image_UI_Big;
        public static string Image_UI_small_disabled;
        public static string Image_UI_small_selected;
        public static string Image_UI_small_unselected;
        public static int Index;
        public static int Price;
        public static float DefaultSpeed;
        public static float DownSpeed;
        public static float UpSpeed;
        public static float AnimationTimeBetweenUp;
        public static float AnimationTimeBetweenDown;
        public static float AnimationTimeBetweenCut;
        public static float X_Indent;
        public static float MinPosition;
        public static float MaxPosition;
        public static string Music;
        /// <summary>
        /// Copies each matching field one by one; a null param throws NullReferenceException before
        /// anything is assigned, and Isdisabled and ErrorText are not copied.
        /// </summary>
        public static void Set(JsonClasses.PlayerParams param)
        {
            ID = param.ID;
            IsKatanaEnabled = param.IsKatanaEnabled;
            IsHelmetEnabled = param.IsHelmetEnabled;
            PlayerType = param.PlayerType;
            Prefab = param.Prefab;
            WalkAnimator = param.WalkAnimator;
            KatanaAnimator = param.KatanaAnimator;
            KatanaHelmet = param.KatanaHelmet;
            HelmetAnimator = param.HelmetAnimator;
            CutAnimator = param.CutAnimator;
            CutHelmetAnimator = param.CutHelmetAnimator;
            WalkAnimatorMin = param.WalkAnimatorMin;
            WalkAnimatorMax = param.WalkAnimatorMax;
            CutAnimatorMin = param.CutAnimatorMin;
            CutAnimatorMax = param.CutAnimatorMax;
            // Arrays are reference types, so BoxCollider shares the same float array as param and
            // changes made through either show in both.
            BoxCollider = param.BoxCollider;
            Image_UI_Big = param.Image_UI_Big;
            Image_UI_small_disabled = param.Image_UI_small_disabled;
            Image_UI_small_selected = param.Image_UI_small_selected;
            Image_UI_small_unselected = param.Image_UI_small_unselected;
            Index = param.Index;
            Price = param.Price;
            DefaultSpeed = param.DefaultSpeed;
            DownSpeed = param.DownSpeed;
            UpSpeed = param.UpSpeed;
            AnimationTimeBetweenUp = param.AnimationTimeBetweenUp;
            AnimationTimeBetweenDown = param.AnimationTimeBetweenDown;
            AnimationTimeBetweenCut = param.AnimationTimeBetweenCut;
            X_Indent = param.X_Indent;
            MinPosition = param.MinPosition;
            MaxPosition = param.MaxPosition;
            Music = param.Music;
        }
    }
	
	/// <summary>
	/// These are const, so their values are compiled into every place that uses them; the UI size
	/// 540x960 is exactly twice 270x480, both a width to height ratio of 0.5625 (9:16), and
	/// UnityScreenMin to UnityScreenMax spans 8 units.
	/// </summary>
	public static class Game {
        public const int width = 270;
        public const int height = 480;
        public const int UIwidth = 540;
        public const int UIheight = 960;
		public const int UnityScreenMin = -4;
		public const int UnityScreenMax = 4;						
		public const float UnityScreenWidth = 3.2f;
		public const float UnityCameraScreenWidth = 5f;
    }
    
	public static class Interior {
		/// <summary>
		/// Each array is null until something assigns it.
		/// </summary>
		public static Sprite[] interiorsOpen;
		public static Sprite[] interiorsOpen_Chunk;
		public static Sprite[] interiorsClosed;
    }

	/// <summary>
	/// Neither reset method touches this flag.
	/// </summary>
	public static bool isFirstInitialize = true;
    /// <summary>
    /// Reset to 0 only by ResetGameData; unrelated to the Leaderboard.ActivePlayer enum.
    /// </summary>
    public static int ActivePlayer = 0;
	
	/// <summary>
	/// ClearGameData restores the literals 30 and 50, so these defaults are written in two places.
	/// </summary>
	public static int TruckManFloor = 30;
	public static int ScosserFloor = 50;
	
	public static bool isBestFloorSound = true;
	public static bool isBestScoreSound = true;

	/// <summary>
	/// Null until assigned; no reset method clears it.
	/// </summary>
	public static JsonClasses.EnemyParam Whale_petun_Param;

	/// <summary>
	/// LastGiftTime, DayGiftMoney, Money, BestScore and the item counts are cleared only by
	/// ResetGameData, while Score is zeroed by ClearGameData at every run.
	/// </summary>
	public static long LastGiftTime = 0;
	public static int DayGiftMoney = 0;
	public static int Money = 0;
	public static int Score = 0;
	public static int BestScore = 0;
	public static int Katana = 0;
	public static int Helmet = 0;    
	public static int AlienBlood = 0;
	public static int Energy = 0;
	public static int RevivalCount = 0;

	public static int KatanaSlot = 0;
	public static int HelmetSlot = 0;
	public static int EnergySlot = 0;

	/// <summary>
	/// Per-run counts, zeroed by ClearGameData.
	/// </summary>
	public static int KatanaGenerated = 0;
	public static int HelmetGenerated = 0;
    
	public static bool isKatanaEnabled = false;
	public static bool isHelmetEnabled = false;
	public static bool isEnergyEnabled = false;

	public static bool isTruckManShowed = false;
	public static bool isScosserShowed = false;

	public static bool isCrazyMoney = false;
    public static float CrazyMoneyTime = 0;    
	
	public static bool isBonusesBox = false;	

	/// <summary>
	/// All god-mode flags, their timers and GuardModeCount are per-run and zeroed by ClearGameData;
	/// GuardFinishTime keeps its value.
	/// </summary>
	public static bool isGodModeRevive = false;
	public static bool isGodModeShield = false;
	public static bool isGodModeFalling = false;
	public static int GuardModeCount = 0;
	
	public static float GuardFinishTime = 3f;
	
	public static bool isWhalePetunGodMode = false;

	public static float GodModeReviveTime    = 0;
	public static float GodModeShieldTime    = 0;

	public static int BonusesEnemyCount = 0;

	public static bool isEnergy = false;
	public static float EnergyTime = 0;
    /// <summary>
    /// ClearGameData resets isEnergy and EnergyTime but not DefaultEnergyTime.
    /// </summary>
    public static float DefaultEnergyTime = 0;

    public static bool isHorisontalEnemyActive = false;

	public static bool isWhale_petun	= false;
	
	/// <summary>
	/// Null until something assigns it; no reset method touches it.
	/// </summary>
	public static AudioSource backgroundMusic;
	
	public static bool isRevive = false;
	/// <summary>
	/// Starts at 1 and ClearGameData writes 1 back, unlike the other per-run counters, which go to
	/// 0.
	/// </summary>
	public static int RevivalAdCount = 1;

	public static bool isGameOver = false;
	public static string WasKilledBy = string.Empty;
	
	/// <summary>
	/// Cleared only by ResetGameData, so an order flag survives ordinary runs.
	/// </summary>
	public static bool isNinjaOrdered = false;
	public static bool isBuilderOrdered = false;
    public static bool isCloudOnScreen = false;

    /// <summary>
    /// Steps run in this order: top-level progress fields, then each group Clear, then
    /// ClearGameData last so the per-run fields end up reset too; Settings.Clear turns music, sound
    /// effects, tips and push notifications back on.
    /// </summary>
    public static void ResetGameData() {
		LastGiftTime				= 0;
		DayGiftMoney				= 0;
		BestScore					= 0;
		BestFloor					= 0;
		Money						= 0;
		Katana						= 0;
		Helmet						= 0;
		Energy						= 0;
		isKatanaEnabled				= false;
		isHelmetEnabled				= false;
		isEnergyEnabled				= false;
		isTruckManShowed			= false;
		isScosserShowed				= false;
		KatanaSlot					= 0;
		HelmetSlot					= 0;
		EnergySlot					= 0;
		AlienBlood					= 0;
		ActivePlayer				= 0;
		isNinjaOrdered				= false;
		isBuilderOrdered			= false;

		AchievementSkills.Clear();
		Shop.Clear();
		Achievements.Clear();
		Cheats.Clear();
		Statistics.Clear();
		Tutorial.Clear();
		Settings.Clear();
		Challenges.Clear();

		ClearGameData();
    }

	/// <summary>
	/// Resets only the state of one run; long-term progress, purchases, settings, achievements and
	/// SoundsDictionary are not affected.
	/// </summary>
	public static void ClearGameData (){
		OneGameStatistics.Clear();
		EnemyRules.Clear();
		MaxGeneratedFloor				= DefaultFloor;
		MaxFloor						= 1;
		FirstFloor						= 5;
		TruckManFloor					= 30;
		ScosserFloor					= 50;
		isBestFloorSound				= true;
		isBestScoreSound				= true;
		Score							= 0;
		isCrazyMoney					= false;
		CrazyMoneyTime					= 0;
		isBonusesBox					= false;
		isGodModeRevive					= false;
		isGodModeShield					= false;
		isGodModeFalling				= false;
		isWhalePetunGodMode				= false;
		GodModeReviveTime				= 0;
		GodModeShieldTime				= 0;
		BonusesEnemyCount				= 0;
		isEnergy						= false;
		EnergyTime						= 0;
		WasKilledBy						= string.Empty;
		GuardModeCount					= 0;
		KatanaGenerated					= 0;
		HelmetGenerated					= 0;
		Speed.ENERGY_SPEED				= 0;
		isHorisontalEnemyActive			= false;
        isCloudOnScreen                 = false;
        RevivalCount = 0;	
		isRevive						= false;
		RevivalAdCount					= 1;
	}    
}
