/*
 * Drives one spawned hazard from spawn to removal. EnemyManager instantiates the prefab and calls
 * Initialize; until then IsActive is false, and Update and OnTriggerEnter do nothing. Update moves
 * the hazard each frame according to its EnemyType. OnTriggerEnter either breaks it on contact
 * with a matching object, lets a protected player break it for score, or ends the game. State is
 * shared with other code through GameConstants flags and counters, and OnDestroy resets the flags
 * this class sets.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using JsonClasses;

public class Enemy : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer shadowRenderer;

	/// <summary>
	/// Stays null until Initialize, which is why the trigger handler and OnDestroy check it before
	/// use.
	/// </summary>
	private EnemyParam enemyParam;
    /// <summary>
    /// Set by Initialize and cleared by HideObjectAndStartParticles, so a broken hazard neither
    /// moves nor reacts to further triggers.
    /// </summary>
    private bool IsActive = false;

    /// <summary>
    /// World units to move this frame, recomputed in Update from Time.deltaTime and the speed
    /// helpers.
    /// </summary>
    float nextStep;
    float verticalStep;
    /// <summary>
    /// True for DOUBLE_DOWN hazards until the player clicks while the hazard is below z 2; while it
    /// is true, Update keeps the global whale god mode on.
    /// </summary>
    bool isWhale_petun = false;
    /// <summary>
    /// The target for MoveToEnemy, looked up by name once and then cached.
    /// </summary>
    GameObject enemy;
    /// <summary>
    /// Seconds the sprite and shadow stay hidden; only MoveToEnemy counts it down and re-enables
    /// them.
    /// </summary>
    float AnimationDelay = 0;
    /// <summary>
    /// One-shot guard, so ShowAnimation restarts the parent only on the first MoveToEnemy frame.
    /// </summary>
    bool showAnimation = true;

    // Use this for initialization
    public void Initialize(JsonClasses.EnemyParam enemyParam)
	{
        // EnemyManager calls this right after Instantiate; until then the hazard stays inert.
        IsActive = true;
        this.enemyParam = enemyParam;
        isWhale_petun = enemyParam.EnemyType == EnemyParam.ENEMY_TYPE.DOUBLE_DOWN;
        if (shadowRenderer != null && spriteRenderer != null)
        {
            AnimationDelay = enemyParam.AnimationDelay;
            // The delay applies only when both renderers are assigned; if either is missing,
            // nothing is hidden.
            spriteRenderer.enabled = AnimationDelay <= 0;
            shadowRenderer.enabled = AnimationDelay <= 0;
        }

        // With SFX off, any sound on this object is stopped immediately.
        if (!GameConstants.Settings.isSfxOn)
        {
            var audioSourse = GetComponent<AudioSource>();
            if (audioSourse != null)
            {
                audioSourse.Stop();
            }
        }
    }

    /// <summary>
    /// Removes this hazard's rule by ID and clears the DOUBLE_DOWN god mode and the horizontal
    /// flag so they never outlive the hazard, however it goes.
    /// </summary>
    private void OnDestroy()
    {
        if (enemyParam != null && GameConstants.EnemyRules != null && GameConstants.EnemyRules.ContainsKey(enemyParam.ID))
        {
            GameConstants.EnemyRules.Remove(enemyParam.ID);
        }

        if (enemyParam != null && enemyParam.EnemyType == EnemyParam.ENEMY_TYPE.HORISONTAL)
        {
            GameConstants.isHorisontalEnemyActive = false;
        }

        if (isWhale_petun)
        {
            GameConstants.isWhalePetunGodMode = false;
        }
    }

    void Update()
    {
        // Game over or a tutorial pause freezes every hazard in place, because Update skips all
        // movement.
        if(GameConstants.isGameOver || GameConstants.Tutorial.isPaused)
        {
            return;
        }

        if(!IsActive)
        {
            return;
        }

        // Holding the left mouse button while the hazard is below z 2 switches the global
        // protection off and clears the local flag, so the next block no longer turns it back on.
        if (isWhale_petun && Input.GetKey(KeyCode.Mouse0))
        {
            if (transform.position.z < 2)
            {
                GameConstants.isWhalePetunGodMode = false;
                isWhale_petun = false;
            }
        }

        // Reasserted every frame, because the branch above or another DOUBLE_DOWN hazard's
        // OnDestroy can clear the shared flag.
        if (isWhale_petun)
        {
            GameConstants.isWhalePetunGodMode = true;
        }

        if (shadowRenderer != null && spriteRenderer != null)
        {
            // Copies the current sprite each frame, so the shadow follows whatever frame the
            // animation shows.
            shadowRenderer.sprite = spriteRenderer.sprite;
        }

        // Horizontal hazards move along x and sink along z at the floor speed; all other types use
        // the falling speed along their Direction.
        if (enemyParam.EnemyType == JsonClasses.EnemyParam.ENEMY_TYPE.HORISONTAL)
        {
            nextStep = Time.deltaTime * Utils.GetHorisontalBirdPosition(enemyParam.Speed);
            verticalStep = Time.deltaTime * Utils.GetNewFloorPosition();
        }
        else
        {
            nextStep = Time.deltaTime * Utils.GetNewFallingPosition(enemyParam.Speed);
        }

        // Types not listed here get a step computed but do not move.
        switch (enemyParam.EnemyType)
        {
            case EnemyParam.ENEMY_TYPE.HORISONTAL:
                MoveHorisontalEnemy();
                break;

            case EnemyParam.ENEMY_TYPE.VERTICAL:
            case EnemyParam.ENEMY_TYPE.SPAWNED_DOWN:
            case EnemyParam.ENEMY_TYPE.DOUBLE_DOWN:
                Rotate();
                MoveToDirection();
                break;

            case EnemyParam.ENEMY_TYPE.SPAWNED_TO_ENEMY:
                MoveToEnemy();
                break;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!IsActive)
        {
            return;
        }

        // Contact with any object named like one of the Damage IDs breaks this hazard; for
        // SPAWNED_DOWN, the child with that name is shown.
        if (enemyParam != null && enemyParam.Damage != null)
        {
            foreach (var damage in enemyParam.Damage)
            {
                if (collider.gameObject.name.Equals(damage.ID))
                {
                    HideObjectAndStartParticles(damage.ID);
                }
            }
        }

        // Player and Guard get the same outcome: either protected and scored, or game over.
        if (collider.gameObject.name.Equals("Player") || collider.gameObject.name.Equals("Guard"))
        {
            // God mode from either source protects without breaking the hazard; increment stays 0
            // unless an item below is used.
            bool isProtected = Utils.IsGodMode() || GameConstants.isWhalePetunGodMode;

            int increment = 0;
            // During the tutorial, items are never consulted, so an unprotected hit goes to
            // GameOver, which reloads the tutorial scene.
            if (enemyParam.Damage != null && GameConstants.Tutorial.isComplete)
            {
                foreach (var damage in enemyParam.Damage)
                {
                    if (damage.ID.Equals("Katana_"))
                    {
                        // Unlimited katana or god mode spends no charge and does not break out of
                        // the loop, so a later Helmet_ entry can add another 3.
                        if (GameConstants.Player.PlayerType == PlayerParams.PLAYER_TYPE.UnlimitedKatana || Utils.IsGodMode())
                        {
                            isProtected = true;
                            increment += 3;
                            if (!GameConstants.Achievements.FirstBlood)
                            {
                                GameConstants.Achievements.FirstBlood = true;
                                CalculateAchievements.Calculate("Blood");
                            }
                        }
                        else
                        if (GameConstants.Katana > 0 && GameConstants.Player.IsKatanaEnabled)
                        {
                            isProtected = true;
                            increment += 3;
                            // A limited katana spends one charge, and the break stops the loop, so
                            // one hit never spends both items. With Damage [Katana_, Helmet_] and
                            // Katana 2, Katana becomes 1 and Helmet is untouched.
                            GameConstants.Katana--;
                            if (!GameConstants.Achievements.FirstBlood)
                            {
                                GameConstants.Achievements.FirstBlood = true;
                                CalculateAchievements.Calculate("Blood");
                            }
                            break;
                        }
                    }
                    // Same rules as Katana_, but with the helmet counter, the UnlimitedHelmet type
                    // and the Destroy achievement.
                    if (damage.ID.Equals("Helmet_"))
                    {
                        if (GameConstants.Player.PlayerType == PlayerParams.PLAYER_TYPE.UnlimitedHelmet || Utils.IsGodMode())
                        {
                            increment += 3;
                            isProtected = true;
                            if (!GameConstants.Achievements.FirstDestroy)
                            {
                                GameConstants.Achievements.FirstDestroy = true;
                                CalculateAchievements.Calculate("Destroy");
                            }
                        }
                        else
                        if (GameConstants.Helmet > 0 && GameConstants.Player.IsHelmetEnabled)
                        {
                            increment += 3;
                            isProtected = true;
                            GameConstants.Helmet--;
                            if (!GameConstants.Achievements.FirstDestroy)
                            {
                                GameConstants.Achievements.FirstDestroy = true;
                                CalculateAchievements.Calculate("Destroy");
                            }
                            break;
                        }
                    }
                }
            }

            if (isProtected)
            {
                // Score is increment times the multiplier, truncated to int; for example, 3 times
                // 1.5 gives 4.
                Utils.AddScore((int)(increment * GameConstants.AchievementSkills.Score_Mult));
                if (increment > 0)
                {
                    // Only a hit that used an item breaks the hazard; protection by god mode alone
                    // leaves it active and still moving.
                    HideObjectAndStartParticles(string.Empty);
                    EnemyAchievments();
                }
                return;
            }

            // Reached only on unprotected contact with Player or Guard.
            GameOver();
        }
    }

    /// <summary>
    /// Used when a SPAWNED_TO_ENEMY hazard reaches its target. It hides the sprite and shadow,
    /// turns off the collider and activates child 0.
    /// </summary>
    private void ShowExplosion()
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
        gameObject.GetComponent<BoxCollider>().enabled = false;
        HideShadow(true);
        transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs after an item broke the hazard. It bumps the per-game counter that matches the ID and
    /// starts the player's cut for three of the IDs. It then updates challenges, achievements and
    /// the HUD.
    /// </summary>
    private void EnemyAchievments()
    {
        bool startsCut = false;
        if (enemyParam.ID.Equals("Man"))
        {
            GameConstants.OneGameStatistics.ManCntr++;
            startsCut = true;
        }
        if (enemyParam.ID.Equals("Tits"))
        {
            GameConstants.OneGameStatistics.TitsCntr++;
            startsCut = true;
        }
        if (enemyParam.ID.Equals("Cat"))
        {
            GameConstants.OneGameStatistics.CatCntr++;
            startsCut = true;
        }
        if (enemyParam.ID.Equals("Brick"))
        {
            GameConstants.OneGameStatistics.BrickCntr++;
        }
        if (enemyParam.ID.Equals("Bottle"))
        {
            GameConstants.OneGameStatistics.BottleCntr++;
        }
        if (enemyParam.ID.Equals("WFPot"))
        {
            GameConstants.OneGameStatistics.WFPotCntr++;
        }

        if (startsCut && !GameConstants.isGodModeFalling)
        {
            Player.Instance.StartCut();
        }

        // Reports one Cut action for this ID.
        ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Cut, enemyParam.ID, 1, true);

        CalculateAchievements.Calculate(enemyParam.ID);

        if (GameUI.Instance != null)
		{
			GameUI.Instance.UpdateData();
		}
    }

    private void GameOver()
    {
        // Before the tutorial is complete, a death only counts and reloads the Tutorial scene; no
        // stats are updated and nothing is saved.
        if(!GameConstants.Tutorial.isComplete)
        {
            GameConstants.Tutorial.deadCntd++;
            SceneManager.LoadScene("Tutorial");
            return;
        }

        // The cheat makes contact harmless without setting the game-over flag.
        if(GameConstants.Cheats.GodMode)
        {
            return;
        }

        // Set first, so every Enemy.Update and the EnemyManager spawner stop from the next frame
        // on.
        GameConstants.isGameOver = true;
        GameConstants.Achievements.DeadCntr++;
        CalculateAchievements.Calculate("Deads");
        // Challenges and save data are written before the death UI appears.
        ChallengeUtils.SaveChallenges();

        FentaVo.SaveLoadData.SaveData();

        // Spawned objects are named after their ID, so this records which hazard ID killed the
        // player.
        GameConstants.WasKilledBy = gameObject.name;
        // Turning the collider off keeps the same contact from calling GameOver again.
        gameObject.transform.GetComponent<BoxCollider>().enabled = false;
        if(DeadUI.Instance != null)
        {
            DeadUI.Instance.ShowDeadUI(GameConstants.WasKilledBy);
        }
    }

    /// <summary>
    /// Breaks the hazard: it silences and hides it, shows the effect children, then destroys it
    /// after a delay.
    /// </summary>
    private void HideObjectAndStartParticles(string damageID)
    {
        var audioSourse = GetComponent<AudioSource>();
        if (audioSourse != null)
        {
            audioSourse.Stop();
        }

        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
        gameObject.transform.GetComponent<BoxCollider>().enabled = false;
        // Lifts the hazard 2 units on y and sets it to 90 degrees about x before the effect
        // children are shown.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 2f, gameObject.transform.position.z);

        // From here on, Update and OnTriggerEnter ignore this hazard.
        IsActive = false;

        transform.eulerAngles = new Vector3(90, 0, 0);

        if (gameObject.transform.childCount > 0)
        {
            // SPAWNED_DOWN shows only children whose name equals damageID; other types show child
            // 0.
            if(enemyParam.EnemyType == EnemyParam.ENEMY_TYPE.SPAWNED_DOWN)
            {
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    if (gameObject.transform.GetChild(i).gameObject.name.Equals(damageID))
                    {
                        gameObject.transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                gameObject.transform.GetChild(0).gameObject.SetActive(true);
            }

            // Child 0's own sound is stopped when SFX are off.
            var audio = gameObject.transform.GetChild(0).gameObject.GetComponent<AudioSource>();
            if (audio != null && !GameConstants.Settings.isSfxOn)
            {
                audio.Stop();
            }
        }

        HideShadow(true);
        ChangeTutorialState();
        // During falling god mode, broken hazards are destroyed after 1 second, except the "Tits"
        // ID, which keeps the usual 5 second delay.
        if (GameConstants.isGodModeFalling && !enemyParam.ID.Equals("Tits"))
        {
            StartCoroutine(WaitAndDestroy(1.0f));
        }else
        {
            StartCoroutine(WaitAndDestroy(5.0f));
        }
	}

    /// <summary>
    /// Toggles the shadow's whole GameObject, not just its renderer.
    /// </summary>
    public void HideShadow(bool hide)
    {
        if(shadowRenderer != null)
        {
            shadowRenderer.gameObject.SetActive(!hide);
        }
    }

 	IEnumerator WaitAndDestroy(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Destroy(gameObject);
	}

	/// <summary>
	/// Rotates by this many degrees about z per frame, so the spin rate depends on the frame rate.
	/// </summary>
	void Rotate()
	{
		transform.Rotate(new Vector3(0, 0, enemyParam.RotationSpeed));
	}

	/// <summary>
	/// Moves along Direction, scaled by this frame's step; below UnityScreenMin, the hazard counts
	/// as having left the screen.
	/// </summary>
	void MoveToDirection()
	{
		transform.position = transform.position + nextStep * enemyParam.Direction;
		if(transform.position.z < GameConstants.Game.UnityScreenMin)
		{
			// Destroy takes effect at the end of the frame, so the tutorial flag is still set on
			// the next line.
			Destroy(gameObject);
            ChangeTutorialState();
        }
    }

	/// <summary>
	/// Moves right along x while sinking in z. It marks the horizontal slot as taken every frame,
	/// which EnemyManager uses to filter the next spawns.
	/// </summary>
	void MoveHorisontalEnemy()
	{
		transform.position = new Vector3(transform.position.x + nextStep, transform.position.y, transform.position.z - verticalStep);
        GameConstants.isHorisontalEnemyActive = true;
		// Leaves at the bottom or past x 1.6; the flag is cleared here and again in OnDestroy.
		if (transform.position.z < GameConstants.Game.UnityScreenMin || transform.position.x > 1.6f)
		{
            GameConstants.isHorisontalEnemyActive = false;
			Destroy(gameObject);
		}
	}

    void ChangeTutorialState()
    {
        GameConstants.Tutorial.isEnemyOut = true;
    }

    void MoveToEnemy()
    {
        var enemyName = string.Empty;
        // If PrefabPath equals the parent's name, the target is PrefabPath1; otherwise it is
        // PrefabPath. The target is then looked up by that name.
        if(enemyParam.PrefabPath.Equals(gameObject.transform.parent.gameObject.name))
        {
            enemyName = enemyParam.PrefabPath1;
        }else
        {
            enemyName = enemyParam.PrefabPath;
        }

        // A destroyed target compares equal to null under Unity's null check, so the hazard then
        // removes itself below.
        if(enemy == null)
        {
            enemy = GameObject.Find(enemyName);
        }

        if (enemy == null)
        {
            Destroy(gameObject);
            return;
        }

        ShowAnimation();
        // Counts the delay down and keeps the sprite and shadow hidden until it reaches zero,
        // without moving.
        AnimationDelay -= Time.deltaTime;
        if (shadowRenderer != null && spriteRenderer != null)
        {
            spriteRenderer.enabled = AnimationDelay <= 0;
            shadowRenderer.enabled = AnimationDelay <= 0;
            if(AnimationDelay > 0)
            {
                return;
            }
        }

        // Uses the same falling speed as vertical hazards, but moves straight at the target
        // instead of along Direction.
        var step = Time.deltaTime * Utils.GetNewFallingPosition(enemyParam.Speed);
        SetSpawnAngle();
        transform.position = Vector3.MoveTowards(transform.position, enemy.transform.position, step);
        // Exact arrival triggers the explosion and a 1 second destroy.
        if (transform.position == enemy.transform.position)
        {
            ShowExplosion();
            StartCoroutine(WaitAndDestroy(1.0f));
        }
    }

    void SetSpawnAngle()
    {
        var step = Time.deltaTime * Utils.GetNewFallingPosition(enemyParam.Speed);
        var vectorToTarget = enemy.transform.position - transform.parent.position;
        // Each frame starts from the parent's forward, not this object's facing, so the result is
        // at most one frame's step, in radians, away from the parent's forward.
        var newDirection = Vector3.RotateTowards(transform.parent.forward, vectorToTarget, step, 0.0f);
        transform.rotation = Quaternion.LookRotation(newDirection);
    }

    void ShowAnimation()
    {
        if (!showAnimation)
        {
            return;
        }
        showAnimation = false;
        // Deactivating and reactivating the parent restarts its Animator from the default state.
        gameObject.transform.parent.gameObject.SetActive(false);
        gameObject.transform.parent.gameObject.SetActive(true);
        var animator =  gameObject.transform.parent.GetComponent<Animator>();
        if (animator != null)
		{
			// Waits for the current clip's length, or 0.1 seconds if the parent has no Animator,
			// before showing the shadow.
			StartCoroutine(SetVisible(animator.GetCurrentAnimatorStateInfo(0).length));
		}else
		{
			StartCoroutine(SetVisible(0.1f));
		}		
        // Child 0 is hidden here; ShowExplosion turns it back on at arrival.
        transform.GetChild(0).gameObject.SetActive(false);
    }

	IEnumerator SetVisible(float time)
	{
		yield return new WaitForSeconds(time);
        HideShadow(false);
        gameObject.transform.parent.gameObject.SetActive(true);
        
    }
}
