using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

using FentaVo;

/// <summary>
/// Singleton hero of the climb: animates walk and cut sprites, moves along z while the screen is
/// held, fades the shield in god mode, and counts floors and pickups on trigger contact.
/// </summary>
public class Player : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer shadowRenderer;
    public GameObject guard;
    public SpriteRenderer guardSr;
    public BoxCollider boxCollider;

    private bool IsMinPos = false;
    private bool IsWalking = true;
    private bool IsUpForward = false;
    private float uptStep = 0f;
    private float downStep = 0f;

    private float startTouchPosition = 0f; 
    private float endTouchPosition = 0f;   

    private float guardAlphaTime = 3f;
    private float GuardModeCount = 0f;
    
    private Coroutine WalkAnimation = null;
    private Coroutine CutAnimation = null;
    private Coroutine hideGuard = null;
    private int CutCount = 0;

    public static Player Instance 
    { 
        get; 
        private set; 
    }

    void Awake()
    {
        // The first instance wins; a later copy destroys its own object, while the rest of this
        // Awake still runs for it.
        if (Instance == null) {
            Instance = this;
        } else if (Instance != this) {
            Destroy (gameObject);
        }

        if (guard != null) {
            guard.SetActive(false);
        }

        // Set player settings from constants
        SetPlayerData();

        // An empty key is passed here, so no named achievement is bumped at spawn.
        CalculateAchievements.Calculate (string.Empty);

        // Cleared here so Update starts animating and reading input for a fresh run.
        GameConstants.isGameOver = false;

        // Start walk coroutine
        WalkAnimation = StartCoroutine(StartWalkAnimation());
    }

    void OnDestroy()
    {
        if (WalkAnimation != null) {
            StopCoroutine (WalkAnimation);
        }
    }

    // Load sprites from array
    IEnumerator StartWalkAnimation()
    {
        // Unused; the sprite index is always WalkAnimatorMin plus increment.
        int index = GameConstants.Player.WalkAnimatorMin;
        int increment = 0;

        while (IsWalking) {
            // Change Sprite
            spriteRenderer.sprite = InitializeTTT.Instance.GetGamePlayersSprite (string.Format (GetWalkSprite(), GameConstants.Player.WalkAnimatorMin + increment));
            // The collider centre follows the frame only while the BoxCollider table has an entry
            // for this increment; past its end the last centre stays.
            if (boxCollider != null
                && GameConstants.Player.BoxCollider != null
                && GameConstants.Player.BoxCollider.Length > increment) {
                boxCollider.center = new Vector3 (boxCollider.center.x,
                                                      GameConstants.Player.BoxCollider [increment],
                                                      boxCollider.center.z);
            }
            // Frame delay depends on direction, so climbing and sliding animate at different
            // rates.
            yield return new WaitForSeconds (IsUpForward ? GameConstants.Player.AnimationTimeBetweenUp : GameConstants.Player.AnimationTimeBetweenDown);

            // Climbing or resting at the bottom plays frames forward; sliding down plays them
            // backward. Both wrap, e.g. with Min 0 and Max 3, forward goes 0,1,2,3,0 and backward
            // 0,3,2,1,0.
            if (IsUpForward || IsMinPos) {
                increment++;
                if (increment > GameConstants.Player.WalkAnimatorMax) {
                    increment = GameConstants.Player.WalkAnimatorMin;
                }
            } else { 
                increment--;
                if (increment < GameConstants.Player.WalkAnimatorMin) {
                    increment = GameConstants.Player.WalkAnimatorMax;
                }
            }
        }
    }

    // Get cutting sprite name
    string GetCutSprite()
    {
        // Set default sprite
        string type = GameConstants.Player.WalkAnimator;
        // If cut sprite name exist
        if (!string.IsNullOrEmpty(GameConstants.Player.CutAnimator)) {
            // A helmet variant below takes priority over the plain cut set.
            type = GameConstants.Player.CutAnimator;
        }
        // Check if player is main player
        if (GameConstants.Player.PlayerType == JsonClasses.PlayerParams.PLAYER_TYPE.Default
            && GameConstants.isHelmetEnabled
            && GameConstants.Helmet > 0
            && !string.IsNullOrEmpty(GameConstants.Player.CutHelmetAnimator)) {
            type = GameConstants.Player.CutHelmetAnimator;
        }
        return type;
    }

    // Get walking sprite name
    string GetWalkSprite()
    {
        string type = GameConstants.Player.WalkAnimator;

        // No walk animation in start tutorial
        if (GameConstants.Tutorial.isComplete) {
            // Gear sprites apply only to the main player type, only when enabled, and only with at
            // least one item held.
            bool isKatana = (GameConstants.Player.PlayerType == JsonClasses.PlayerParams.PLAYER_TYPE.Default
                          && GameConstants.isKatanaEnabled
                          && GameConstants.Katana > 0);
            bool isHelmet = (GameConstants.Player.PlayerType == JsonClasses.PlayerParams.PLAYER_TYPE.Default
                          && GameConstants.isHelmetEnabled
                          && GameConstants.Helmet > 0
                          && !string.IsNullOrEmpty(GameConstants.Player.CutHelmetAnimator));
            
            // Katana plus helmet comes first, then katana, then helmet; a missing sprite name
            // falls through to the next choice.
            if (isKatana && isHelmet && !string.IsNullOrEmpty (GameConstants.Player.KatanaHelmet)) {
                // If enable katana and helmet and exist katana and helmet sprite
                type = GameConstants.Player.KatanaHelmet;
            } else if (isKatana && !string.IsNullOrEmpty (GameConstants.Player.KatanaAnimator)) {
                // If enable katana and exist katana sprite
                type = GameConstants.Player.KatanaAnimator;
            } else if (isHelmet && !string.IsNullOrEmpty (GameConstants.Player.HelmetAnimator)) {
                // If enable helmet and exist helmet sprite
                type = GameConstants.Player.HelmetAnimator;
            }
        }
        
        return type;
    }

    // Create cutting animation
    IEnumerator StartCutAnimation()
    {
        int index = GameConstants.Player.CutAnimatorMin;
        // While count not zero
        while (CutCount > 0) {
            // CutAnimatorMax is exclusive, so frames Min through Max-1 play once per queued cut.
            while (index < GameConstants.Player.CutAnimatorMax) {
                // Change Sprite
                spriteRenderer.sprite = InitializeTTT.Instance.GetGamePlayersSprite (string.Format (GetCutSprite(), index));
                yield return new WaitForSeconds (GameConstants.Player.AnimationTimeBetweenCut);
                index++;
            }
            // Each finished pass uses one queued cut; taps during a pass add passes instead of
            // restarting it.
            CutCount--;
            index = GameConstants.Player.CutAnimatorMin;
        }
        // Cleared so Update can restart the walk and StartCut can start a new cut coroutine.
        CutAnimation = null;
    }

    // Start cutting animation
    public void StartCut()
    {
        // A Max of 0 marks a hero with no cut frames, so the walk is left running.
        if (GameConstants.Player.CutAnimatorMax == 0) {
            return;
        }
        if (WalkAnimation != null) {
            IsWalking = false;
            StopCoroutine (WalkAnimation);
            WalkAnimation = null;
        }
        // Cuts queue up; only one cut coroutine runs at a time.
        CutCount++;
        if (CutAnimation == null) {
            CutAnimation = StartCoroutine(StartCutAnimation());
        }
    }
    
    void Update()
    {
        // Stops both animations once on game over or tutorial pause; the null checks keep this
        // from repeating every frame.
        if ((GameConstants.isGameOver
            || GameConstants.Tutorial.isPaused)
            && (WalkAnimation != null || CutAnimation != null))
        {
            // Stop corooutine (stop player animation)
            if (WalkAnimation != null) {
                StopCoroutine (WalkAnimation);
            }
            WalkAnimation = null;
            if (CutAnimation != null) {
                StopCoroutine (CutAnimation);
            }
            CutAnimation = null;
            IsWalking = false;
            // If game over, need to stop shield sound too
            InitializeTTT.Instance.StopShieldSound();
        }
        else // If start game again
        if (!GameConstants.isGameOver
            && !GameConstants.Tutorial.isPaused
            && WalkAnimation == null
            && CutAnimation == null) {
            // Start player animation
            IsWalking = true;
            WalkAnimation = StartCoroutine(StartWalkAnimation());
        }

        if (GameConstants.isGameOver
            || GameConstants.Tutorial.isPaused) {
            // Input stays blocked for 0.1 s after a pause or game over ends, so the tap that
            // closes a menu does not move the hero.
            waitingTime = 0.1f;
            return;
        }

        if (guard != null
            && guardSr != null) {
            // If god mode is enable
            if (!guard.activeSelf && Utils.IsGodMode()) {
                // Show shield
                guard.SetActive(true);
                // Set shield color
                guardSr.color = new Color (1f, 1f, 1f, 1f);
                // Play shield sound
                InitializeTTT.Instance.PlayShieldSound();
            } else 
                // if god mode is disable but guard object active
            if (guard.activeSelf && !Utils.IsGodMode()) {
                // Hide shield
                guard.SetActive(false);
                // Stop shield sound
                InitializeTTT.Instance.StopShieldSound();
            }
            // If coroutine hide guard is empty
            if (hideGuard == null) {
                // If guard mode is worked out
                if ((GameConstants.isGodModeFalling && GameConstants.GuardModeCount <= 0)
                    || (GameConstants.isGodModeShield 
                        && GameConstants.GodModeShieldTime <= GameConstants.GuardFinishTime)
                    || GameConstants.isGodModeRevive) {
                    // Start coroutine to hide guard animation
                    hideGuard = StartCoroutine(HideGuard());
                } else 
                // If guard mode is started and guard mode is enable
                if (Utils.IsGodMode()) {
                    // Set guard full opaque
                    guardSr.color = new Color (1f, 1f, 1f, 1f);
                }
            }
        }

        if (shadowRenderer != null
            && spriteRenderer != null) {
            // The shadow copies the current frame every frame, so it always matches walk and cut.
            shadowRenderer.sprite = spriteRenderer.sprite;
        }
        
        // Add game time for statistics
        GameConstants.Statistics.GameTime += Time.deltaTime;
        GameConstants.OneGameStatistics.GameTime += Time.deltaTime;
        
        // Calculate new player speed
        uptStep = Time.deltaTime * Utils.GetNewPLayerPosition(GameConstants.Player.UpSpeed);
        downStep = Time.deltaTime * Utils.GetNewPLayerPosition(GameConstants.Player.DownSpeed);

        // Wait time for correct redraw menu and gameplay objects
        waitingTime -= Time.deltaTime;
        if (waitingTime < 0f) {
            waitingTime = 0f;
        } else {
            return;
        }
        
        // Order matters: input sets IsUpForward before the position step uses it.
        CheckControls ();
        CheckSwipeUp ();
        CheckAndBlockPlayerPosition ();
    }

    // Coroutine for hiding player guard (shield)
    IEnumerator HideGuard()
    {
        float HideGuardTime = GameConstants.GuardFinishTime;
        // Alpha falls from 1 to 0 over GuardFinishTime; e.g. with 2 s, after 0.5 s alpha is 0.75.
        while (HideGuardTime > 0f && guard.activeSelf && Utils.IsGodMode()) {
            HideGuardTime -= Time.deltaTime;
            float alpha = HideGuardTime / GameConstants.GuardFinishTime;
            guardSr.color = new Color( 1f, 1f, 1f, alpha );
            yield return new WaitForEndOfFrame();
        }
        hideGuard = null;
        yield return null;
    }

    void OnTriggerEnter(Collider collider)
    {
        // If touch rope object to load new gameplay field
        if (collider.gameObject.name.Equals ("Rope")) {
            int floor = 0;
            try {
                // The floor number is the rope parent's name; a non-numeric name leaves floor at
                // 0, so no floor is counted.
                floor = System.Convert.ToInt32 (collider.gameObject.transform.parent.gameObject.name);
            } catch {
                Utils.LOG_DEBUG ("Failed to convert floor name: " + collider.gameObject.transform.parent.gameObject.name);
            }
            // If floor more than max floor
            if (floor > GameConstants.MaxFloor) {
                ChallengeUtils.CheckChallenge (JsonClasses.Challenge.ACTION.Collect, "Floor", floor - GameConstants.MaxFloor, true);
                GameConstants.Statistics.TotalFloors += floor - GameConstants.MaxFloor;
                GameConstants.MaxFloor = floor;
                // The record sound plays once per run, only after a best above 1 is beaten, and
                // only after the tutorial.
                if (GameConstants.BestFloor > 1 
                    && GameConstants.BestFloor < GameConstants.MaxFloor
                    && GameConstants.isBestFloorSound) {
                    GameConstants.isBestFloorSound = false;
                    if (GameConstants.Tutorial.isComplete) {
                        InitializeTTT.Instance.PlaySound ("Sounds/new_record3");
                    }
                }
                // Add score
                Utils.AddScore ((int)(1f * GameConstants.AchievementSkills.Score_Mult));
                UpdateUI ();
            }
        }

        // If player collide with Truckman
        if (collider.gameObject.name.Equals ("TruckMan") && !GameConstants.isTruckManShowed) {
            // The replacement is named "TruckMan" but the flag set below blocks a second pickup
            // this run.
            GameObject newTruckMan = Instantiate(Resources.Load("Prefabs/TruckMan/Truckman2"),
                                  collider.gameObject.transform.parent.parent) as GameObject;
            newTruckMan.name = "TruckMan";
            Destroy (collider.gameObject.transform.parent.gameObject);

            // New achievement skill
            GameConstants.isKatanaEnabled = true;
            GameConstants.Achievements.FirstKatana = true;
            CalculateAchievements.Calculate ("Katana");

            // New statistic
            GameConstants.isTruckManShowed = true;
            GameConstants.Katana++;
            GameConstants.KatanaSlot++;
            GameConstants.Statistics.KatanasCntr++;
            GameConstants.OneGameStatistics.KatanasCntr++;
            UpdateUI ();

            ChallengeUtils.CheckChallenge (JsonClasses.Challenge.ACTION.Collect, "Katana", 1, true);
        }

        // If player collide with Scosser
        if (collider.gameObject.name.Equals ("Scosser") && !GameConstants.isScosserShowed) {
            // The replacement keeps the trigger name, so the isScosserShowed flag is what stops
            // repeat pickups.
            GameObject newScosser = Instantiate(Resources.Load("Prefabs/Scosser/Scosser2"),
                                                    collider.gameObject.transform.parent) as GameObject;
            newScosser.name = "Scosser";
            Destroy (collider.gameObject);

            // New achievements skill
            GameConstants.isHelmetEnabled = true;
            GameConstants.Achievements.FirstHelmet = true;
            CalculateAchievements.Calculate ("Helmet");

            // New statistic
            GameConstants.isScosserShowed = true;
            GameConstants.Helmet++;
            GameConstants.HelmetSlot++;
            GameConstants.Statistics.HelmetCntr++;
            GameConstants.OneGameStatistics.HelmetCntr++;
            UpdateUI ();
            
            ChallengeUtils.CheckChallenge (JsonClasses.Challenge.ACTION.Collect, "Helmet", 1, true);
        }
    }

    // Update state for user interface elements
    void UpdateUI()
    {
        // Update interface
        if (GameUI.Instance != null) {
            GameUI.Instance.UpdateData ();
        }
    }

    // Set speed and other data
    void SetPlayerData()
    {
        GameConstants.Speed.DEFAULT_SPEED = GameConstants.Player.DefaultSpeed;
    }

    // Calculate new player position and restrict movement
    void CheckAndBlockPlayerPosition()
    {
        // Reset every frame; set again only when the hero is clamped at the bottom, which makes
        // the walk play forward.
        IsMinPos = false;
        if (IsUpForward) {
            transform.position = transform.position + uptStep * Vector3.forward;
            if (transform.position.z > GameConstants.Player.MaxPosition) {
                // Reaching the top during tutorial step 3 signals that the enemy has left the
                // screen.
                if (!GameConstants.Tutorial.isComplete && GameConstants.Tutorial.isStep2Complete && !GameConstants.Tutorial.isStep3Complete) {
                    GameConstants.Tutorial.isEnemyOut = true;
                }
                transform.position = new Vector3 (transform.position.x, transform.position.y, GameConstants.Player.MaxPosition);
            }
        } else {
            transform.position = transform.position + downStep * Vector3.forward;
            if (transform.position.z < GameConstants.Player.MinPosition) {
                IsMinPos = true;
                transform.position = new Vector3 (transform.position.x, transform.position.y, GameConstants.Player.MinPosition);
            }
        }
    }
    
    // Set player on left side of screen
    public void MovePlayerToLeft()
    {
        transform.position = new Vector3(-GameConstants.Player.X_Indent, transform.position.y, transform.position.z);
        // Left and right use mirrored rotations so the sprite faces the wall it clings to.
        transform.eulerAngles = new Vector3(270, 180, 0);
    }
    
    // Set player on right side of screen
    public void MovePlayerToRight()
    {
        transform.position = new Vector3(GameConstants.Player.X_Indent, transform.position.y, transform.position.z);
        transform.eulerAngles = new Vector3(90, 0, 0);
    }

    // Left or right position by touch position
    void SetPlayerLeftRightPosition()
    {
        if (GameConstants.Tutorial.isTouchDisabled) {
            return;
        }
        // The screen half that is touched picks the wall.
        if (Input.mousePosition.x < Screen.width / 2) // Player move to left
        {
            MovePlayerToLeft();
        } else // Player move to right
        {
            MovePlayerToRight();
        }
    }
    
    // Chech controls to move up or available touch area
    void CheckControls()
    {
        if (Input.GetKeyDown (KeyCode.Escape) && GameConstants.Tutorial.isComplete) {
            if (GameUI.Instance != null) {
                GameUI.Instance.OnPause ();
            }
        }

        // While touch is disabled the hero always slides down.
        if (GameConstants.Tutorial.isTouchDisabled) {
            IsUpForward = false;
            return;
        } else if (Input.GetKey(KeyCode.Mouse0) && IsTouchEnabled ()) // Player is up forward
        {
            IsUpForward = true;
            SetPlayerLeftRightPosition ();
        } else // Player is down forward
        {
            IsUpForward = false;
        }
    }

    // Check is touch enable for staandard runfast control or for tutorial
    bool IsTouchEnabled()
    {
        // During the tutorial a 60-pixel strip on the left and top edges is ignored so menu
        // buttons do not move the hero.
        return GameConstants.Tutorial.isComplete
            ? true // For full runfast game
            : !GameConstants.Tutorial.isPaused
            // No enable in settings menu and shop menu
            && (Input.mousePosition.x > 60 && Input.mousePosition.y < Screen.height - 60);
    }

    /// <summary>
    /// Seconds left before input and movement resume; Update sets it and counts it down.
    /// </summary>
    float waitingTime = 0f;
    
    // Chech swipe up action (player have shift in left or right direction)
    void CheckSwipeUp()
    {
        // No swipe control in start tutorial
        if (!GameConstants.Tutorial.isComplete) {
            return;
        }
        // The start is shared across touches, so a second finger's Began overwrites the first's
        // start.
        for (int i = 0; i < Input.touchCount; ++i) {
            Touch t = Input.GetTouch(i);
            // On touch start
            if (t.phase == TouchPhase.Began) {
                // Save start to position
                startTouchPosition = t.position.y;
            } else 
                // on touch end
                if (t.phase == TouchPhase.Ended) {
                    // Save end to position
                    endTouchPosition = t.position.y;
                    // If end to position more then start to
                    if (endTouchPosition > startTouchPosition + Screen.height / 10) {
                        // If has energy
                        if (GameConstants.Energy > 0
                            && !GameConstants.isRevive) {
                            // One energy is spent per swipe; the burst length adds the shop bonus
                            // to the default.
                            GameConstants.Energy--;
                            GameConstants.isEnergy = true;
                            GameConstants.EnergyTime = GameConstants.DefaultEnergyTime + GameConstants.Shop.EnergyTime;
                            GameConstants.Speed.ENERGY_SPEED = GameConstants.Speed.DEFAULT_ENERGY_SPEED;
                            if (GameUI.Instance != null) {
                                GameUI.Instance.UpdateData ();
                            }
                        }
                        // Any qualifying swipe clears the revive flag, so the swipe that ends a
                        // revive spends no energy.
                        GameConstants.isRevive = false;
                    }
                }
        }
    }

    void GameOver()
    {
        // A tutorial death reloads the menu scene instead of showing the dead screen.
        if (!GameConstants.Tutorial.isComplete) // if player is dead in tutorial
        {
            SceneManager.LoadScene("MainMenu"); // restart whole tutorial from the beggining
        } else {
            // Set game state
            GameConstants.isGameOver = true;
            GameConstants.WasKilledBy = "Self";
            // Save achievement data
            GameConstants.Achievements.DeadCntr++;
            CalculateAchievements.Calculate ("Deads");
            // Save challenges
            ChallengeUtils.SaveChallenges ();
            // Save other data
            SaveLoadData.SaveData ();
            // Show dead screen
            if (DeadUI.Instance != null) {
                DeadUI.Instance.ShowDeadUI (GameConstants.WasKilledBy);
            }
        }
    }
}
