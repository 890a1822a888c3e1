#pragma warning disable 0649
using System;

using UnityEngine;

/// Json file structure
namespace JsonClasses
{
	#region Interior & Windows

	/// <summary>
	/// One path entry, reused for curtain, plank, lamp and room lists.
	/// </summary>
	[Serializable]
	public class Item
	{
		public string Path;
	}
	
	[Serializable]
	public class WindowState
	{
		public string Path;
		
		public Item[] curtainList;
		public Item[] plankList;
		
		/// <summary>
		/// Reuses Possibilities, so each plank option carries its own floor range, chance value and
		/// prefab path.
		/// </summary>
		public Possibilities[] plankPossibilities;
	}

	/// <summary>
	/// Three paths, one for each side and the middle; this is a different type from
	/// GameConstants.Interior, which holds loaded sprite arrays.
	/// </summary>
	[Serializable]
	public class Interior
	{
		public string Left;
		public string Center;
		public string Right;
	}

	[Serializable]
	public class WindowItems
	{
		/// <summary>
		/// The same WindowState shape describes both the opened and the closed window.
		/// </summary>
		public WindowState openedWindow;
		public WindowState closedWindow;
		
		public Item[] lampList;
		public Item[] roomList;
		
		public Interior[] interiorList;
	}
	#endregion
    #region Players
    /// <summary>
    /// GameConstants.Player.Set copies these fields into static state, except Isdisabled and
    /// ErrorText.
    /// </summary>
    [Serializable]
    public class PlayerParams {
        /// <summary>
        /// Explicit values fix the stored integers; an unassigned PLAYER_TYPE field is 0, which is
        /// Default.
        /// </summary>
        public enum PLAYER_TYPE {
            Default = 0,
            UnlimitedKatana = 1,
            UnlimitedHelmet = 2
        }
        public string ID;

        public string Prefab;
        public string WalkAnimator;
        public string KatanaAnimator;
        public string KatanaHelmet;
        public string HelmetAnimator;
        public string CutAnimator;
        public string CutHelmetAnimator;

        /// <summary>
        /// Paired Min and Max integers, not checked against each other here.
        /// </summary>
        public int WalkAnimatorMin;
        public int WalkAnimatorMax;
        public int CutAnimatorMin;
        public int CutAnimatorMax;

        /// <summary>
        /// Length and meaning of each entry are not checked by this class.
        /// </summary>
        public float[] BoxCollider;

        public string Image_UI_Big;
        public string Image_UI_small_disabled;
        public string Image_UI_small_selected;
        public string Image_UI_small_unselected;

        public int Index;
        public int Price;

        public float DefaultSpeed;
        public float DownSpeed;
        public float UpSpeed;
        public float AnimationTimeBetweenUp;
        public float AnimationTimeBetweenDown;
        public float AnimationTimeBetweenCut;

        public float X_Indent;

        public float MinPosition;
        public float MaxPosition;

        public bool IsKatanaEnabled;
        public bool IsHelmetEnabled;

        public PLAYER_TYPE PlayerType;

        public string Music;

        /// <summary>
        /// Not copied by GameConstants.Player.Set, so only code holding the params object sees
        /// them.
        /// </summary>
        public bool Isdisabled;
        public string ErrorText;
    }

    [Serializable]
    public class Players {
        public PlayerParams[] PlayersList;
    }
    #endregion
    #region Tips
    [Serializable]
    public class TipsParams
    {
        public string Text;
        public string Image;
    }

    [Serializable]
    public class Tips
    {
        public TipsParams[] tips;
    }
    #endregion
    #region Enemys

    /// <summary>
    /// Only an ID; EnemyParam uses this type for both its Damage and Blood arrays.
    /// </summary>
    [Serializable]
    public class Damage {
        public string ID;
    }
    
    /// <summary>
    /// Pairs an integer floor range with an integer delta range.
    /// </summary>
    [Serializable]
    public class SkipFloor
    {
        public int Floor_Min;
        public int Floor_Max;
        public int Delta_Min;
        public int Delta_Max;
    }
    
    [Serializable]
    public class EnemyFloors
    {
        public SkipFloor[] enemyFloors;
    }
    /// <summary>
    /// Pairs an integer floor range with a float time range; shared by enemy and cloud lists.
    /// </summary>
    [Serializable]
    public class Periodicity
    {
        public int Floor_Min;
        public int Floor_Max;
        public float Time_Min;
        public float Time_Max;
    }
    [Serializable]
    public class EnemyPeriodicity
    {
        public Periodicity[] enemyPeriodicity;
    }
    [Serializable]
    public class CloudPeriodicity
    {
        /// <summary>
        /// Besides the list, clouds carry their own start floor and speed range.
        /// </summary>
        public int MinFloor;
        public float MinSpeed;
        public float MaxSpeed;
        public Periodicity[] cloudPeriodicity;
    }

    [Serializable]
    public class EnemyParam
    {
        /// <summary>
        /// UNDEFINED is 0, so an enemy entry that leaves EnemyType unset reads as UNDEFINED.
        /// </summary>
        public enum ENEMY_TYPE
        {
            UNDEFINED = 0,
            VERTICAL = 1,
            HORISONTAL = 2,
            WINDOWED = 3,
            SPAWNED_TO_ENEMY = 4,
            SPAWNED_DOWN = 5,
            DOUBLE_DOWN = 6,
        }
        
        public ENEMY_TYPE EnemyType;
        public string ID;
        public bool OnlyOneOnScreen;
        public Damage[] Damage;
        public Damage[] Blood;
        public string PrefabPath;
        /// <summary>
        /// A second prefab path next to PrefabPath.
        /// </summary>
        public string PrefabPath1;
        public string Spawn;
        public float TimeBetweenShots;
        public float Speed;
        public float AnimationDelay;
        public float RotationSpeed;
        public float AnimationSpeed;
        /// <summary>
        /// Vector3 fields are serialized as their x, y and z components.
        /// </summary>
        public Vector3 Direction;
        public bool ShowInOpenWindow;

        // minimum floor for the start
        public int MinFloor;
        public Vector3 LeftPosition;
        public Vector3 RightPosition;
        /// <summary>
        /// Integer delta range alongside MinFloor.
        /// </summary>
        public int FloorDeltaMin;
        public int FloorDeltaMax;
        // to mod angle on floor's count
        public bool FixAngle;

        public float Possibility;

        /// <summary>
        /// Uses the player's PLAYER_TYPE enum, so an unset value is Default;
        /// GameConstants.Whale_petun_Param holds one instance of this class.
        /// </summary>
        public PlayerParams.PLAYER_TYPE PlayerType;
    }

    [Serializable]
    public class Enemys
    {
        public EnemyParam[] enemysList;
    }

    /// <summary>
    /// Items param for shop and for drop.
    /// </summary>
    [Serializable]
    public class Possibilities
    {
        /// <summary>
        /// quantity of the money on the location
        /// </summary>
        public int Money_Min;
        /// <summary>
        /// quantity of the money on the location
        /// </summary>
        public int Money_Max;
        /// <summary>
        /// Integer floor range with a float chance value, next to the money range above.
        /// </summary>
        public int Floor_Min;
        public int Floor_Max;
        public float Possibility;
        public string PrefabPath;
    }

    /// <summary>
    /// One item definition; possibilities gives per-floor-range overrides beside the single default
    /// Money, Possibility and Time values.
    /// </summary>
    [Serializable]
    public class ItemParams
    {
        public string ID;
        public string Sound;
        public string PrefabPath;
        public bool Enabled;
        public float Possibility;
        public float Speed;
        public float Time;
        // default quantity of the money on the location
        public int Money;
        public Possibilities[] possibilities;
    }

    [Serializable]
    public class Items
    {
        public ItemParams[] itemsList;
    }

    /// <summary>
    /// GodMode and MinFloor sit here alongside Money, Speed and Time.
    /// </summary>
    [Serializable]
    public class BonusBoxParams
    {
        public string ID;
        public string PrefabPath;
        public string Name;
        public bool GodMode;
        public float Possibility;
        public float Speed;
        public float Time;
        public int Money;
        public int MinFloor;
    }

    [Serializable]
    public class BonusBox
    {
        public BonusBoxParams[] bonusBoxList;
    }
    #endregion
    #region Achievements
    /// <summary>
    /// One star level of an achievement, with its own completion flags, target count, image and
    /// score.
    /// </summary>
    [Serializable]
    public class StarsParam {
        public bool Finished;
        public bool Completed;
        public int Count;
        public string Image;
        public int Score;
    }
    /// <summary>
    /// Params holds the star levels in array order.
    /// </summary>
    [Serializable]
    public class AchievementParams
    {
        public string ID;
        public string Name;
        public string Description;
        public string Image_Disabled;
        public int Quantity;
        public StarsParam[] Params;
    }

    [Serializable]
    public class Achievements
    {
        public AchievementParams[] achievementsList;
    }
    #endregion
    #region Shop
    /// <summary>
    /// One upgrade level with its price and an integer multiplier.
    /// </summary>
    [Serializable]
    public class ShopItemLevel
    {
        public int Price;
        public int Level;
        public int Multiplier;
    }

    /// <summary>
    /// Integer level range mapped to a slot count.
    /// </summary>
    [Serializable]
    public class SlotsByLevel
    {
        public int min_level;
        public int max_level;
        public int count;
    }
    [Serializable]
    public class ShopItem
    {
        /// <summary>
        /// Coin is 0, so an unset Buy_Type reads as Coin.
        /// </summary>
        public enum BUY_TYPE {
            Coin = 0,
            AB = 1,
            Money = 2,
        }
        public string ID;

        public string ButtonSound;
        public string Name;
        public string Icon;
        public string Icon_na;
        public string Icon_Coin;
        public string Icon_Coin_na;
        public string Icon_Background;
        public string Icon_Background_na;

        public string PrefabPath;
        
        public string ConfirmationText;
        public string ErrorSkillText;
        public string ErrorMoneyText;
        public string ErrorSlotsText;
        public string ErrorLevelText;
        public string FinishText;
        public string AfterOrderText;
        
        /// <summary>
        /// Price is a float, Coin an int, and LocalizedPrice a string, so each is stored
        /// separately.
        /// </summary>
        public string IAPType;
        public string LocalizedPrice;
        public float Price;
        public int Coin;
        public BUY_TYPE Buy_Type;

        public bool IsAlienBlood;
        public ShopItemLevel[] shopItemLevel;

        public bool ShowCount;
        public int Count;

        /// <summary>
        /// Time is an int here, unlike the float Time fields of items and bonus boxes.
        /// </summary>
        public int Time;
    }

    [Serializable]
    public class ShopItems
    {
        public SlotsByLevel[] slotsBylevel;
        public ShopItem[] shopItemsList;
    }
    #endregion
    #region Challenges
    /// <summary>
    /// Action and Time default to Collect and Always (both 0) when unset; GameConstants.Challenges
    /// groups these objects in lists keyed by an int.
    /// </summary>
    [Serializable]
    public class Challenge {
        public enum ACTION {
            Collect = 0,
            Buy = 1,
            Spend = 2,
            Cut = 3,
            Play = 4
        }
        public enum TIME {
            Always = 0,
            Ingame = 1,
            Oncesession = 2,
        }

        /// <summary>
        /// ID and Group are ints, and ItemID is a string.
        /// </summary>
        public int ID;
        public int Group;
        public ACTION Action;
        public TIME Time;
        public string ItemID;
        public string Text;
        public int PlayerID;
        
        public bool Completed;
        public bool Active;

        public int Collected;
        public int Score;
        public int Quantity;
    }
    [Serializable]
    public class Challenges {
        /// <summary>
        /// Version is stored next to the challenge list.
        /// </summary>
        public int Version;
        public Challenge[] challengeList;
    }
    #endregion
    #region Dead
    /// <summary>
    /// A named sequence of image paths with one float delay between them; Dead groups several
    /// sequences under its own ID.
    /// </summary>
    [Serializable]
    public class DeadParams
    {
        public string ID;
        public float TimeBetweenImages;
        public string[] Images;
    }
    [Serializable]
    public class Dead
    {
        public string ID;
        public DeadParams[] Deads;
    }

    [Serializable]
    public class Deads
    {
        public Dead[] deadsList;
    }
    #endregion
    #region LeaderBoard
    /// <summary>
    /// One leaderboard row; Player is an int.
    /// </summary>
    [Serializable]
    public class LeaderBoardItem
    {
        public int Pos;
        public string NickName;
        public int clientId;
        public int Floor;
        public int Score;
        public int Player;
    }

    /// <summary>
    /// Both arrays use the same row type.
    /// </summary>
    [Serializable]
    public class LeaderBoard
    {
        public LeaderBoardItem[] TopRecords;
        public LeaderBoardItem[] PlayerRecords;
    }
    #endregion
    #region Local
    /// <summary>
    /// A single key and value string pair; LocalizationData holds them as an array and nothing here
    /// checks for duplicate keys.
    /// </summary>
    [Serializable]
    public class LocalizationItem
    {
        public string key;
        public string value;
    }

    [Serializable]
    public class LocalizationData
    {
        public LocalizationItem[] items;
    }
    #endregion

}
#pragma warning restore 0649
