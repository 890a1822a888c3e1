/*
 * Runs the in-game tutorial as eight coroutine steps while scrolling the level's floors and
 * refilling their windows as they wrap. Each frame Update starts the first step whose completion
 * flag is unset, but only when currentState is Begin; each step sets ProgressOn on entry and Begin
 * on exit, so steps run one at a time, and each saves progress when done. Steps queue window
 * hazards through shared fields (WFPotGenerate, ACGenerate, FloorDelta, enemyInLeftSide) that
 * RegenerateFloor consumes on the next wrapped floor, recording the result in windowEnemy. Timed
 * waits count only unpaused time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FentaVo;
using System.Collections;

public class Tutorial : MonoBehaviour {

	/// <summary>
	/// Objects tagged Floor and Window, found once in Awake; Update scrolls and wraps the floors,
	/// and InitializeAllFloors sets up the windows.
	/// </summary>
	private GameObject[] Floors;
	private GameObject[] windows;

	private JsonClasses.WindowItems wndowItems;
	private JsonClasses.Players Players;

	public GameObject ProgressBar;
	private SpriteRenderer sr;

	/// <summary>
	/// Seconds between the timed waits in Step3 and Step8, and the full span of the progress bar.
	/// </summary>
	private const float nextTime = 1.5f;
	private float progressTime = 0f;

	public GameObject darkPanelLeft;
	public GameObject darkPanelRight;

	public GameObject pointerLeft;
	public GameObject pointLeft;
	public GameObject fingerLeft;
	public GameObject pointerRight;
	public GameObject pointRight;
	public GameObject fingerRight;

	public GameObject RedLine;

	public Text text;
	public GameObject AchievementsStart;
	public GameObject PauseWindow;

	private Player player_script;

	public enum State
	{
		Begin,
		Text,
		EnemyOn,
		EnemyOff,
		ProgressOn,
		ProgressOff
	}

	/// <summary>
	/// Picks the window that RegenerateFloor gives a hazard, and in Step5 which side argument each
	/// enemy gets.
	/// </summary>
	private bool enemyInLeftSide = false;

	private int bricksCount = 0;

	/// <summary>
	/// Each flag queues one hazard for the next recycled floor and is cleared by ActivateEnemy;
	/// FloorDelta counts floors to wait before the AC hazard may appear.
	/// </summary>
	private bool WFPotGenerate = false;
	private bool ACGenerate = false;
	private int FloorDelta = 0;

	private bool MoveToEnemyState = false;

	/// <summary>
	/// A step sets one of these to accept a single touch on that half of the screen; CheckControls
	/// clears it and raises IsClick, which the step then resets.
	/// </summary>
	private bool WaitForLeftClick = false;
	private bool WaitForRightClick = false;
	private bool IsClick = false;

	/// <summary>
	/// Latest hazard placed in a window; it compares equal to null once its floor is recycled and
	/// the hazard destroyed.
	/// </summary>
	private GameObject windowEnemy = null;

	private State currentState = State.Begin;

	private JsonClasses.Enemys windowedEnemys;
	/// <summary>
	/// ActivateEnemy takes entry 0 of this list when WFPotGenerate is set and entry 2 when
	/// ACGenerate is.
	/// </summary>
	private void ReadWindowedEnemysData()
	{
		TextAsset jsonText = Resources.Load<TextAsset>("JsonData/WindowEnemys");
		windowedEnemys = JsonUtility.FromJson<JsonClasses.Enemys>(jsonText.text);
		if (windowedEnemys == null)
		{
			Utils.LOG_ERROR("WindowedEnemys data is empty");
		}
	}

	private void ReadWindowItemsData()
	{
		TextAsset jsonText = Resources.Load<TextAsset>("JsonData/WindowItems");
		wndowItems = JsonUtility.FromJson<JsonClasses.WindowItems>(jsonText.text);
		if (wndowItems == null)
		{
			Utils.LOG_ERROR("WindowItems data is empty");
		}
	}

	private void LoadPlayersData()
	{
		TextAsset jsonText = Resources.Load<TextAsset>("JsonData/Players");
		Players = JsonUtility.FromJson<JsonClasses.Players>(jsonText.text);
		if (Players == null)
		{
			Utils.LOG_ERROR("Players data is empty");
		}

		// Player 0 is always made active, and its DefaultSpeed becomes the game's default speed.
		GameConstants.ActivePlayer = 0;
		GameConstants.Player.Set(Players.PlayersList[GameConstants.ActivePlayer]);
		GameConstants.Speed.DEFAULT_SPEED = GameConstants.Player.DefaultSpeed;
	}


	/// <summary>
	/// Game data is cleared first, and the JSON tables load before InitializeAllFloors because
	/// window regeneration reads wndowItems.
	/// </summary>
	private void Awake()
	{
		currentState = State.Begin;
		GameConstants.ClearGameData();

		GameConstants.Tutorial.isEnemyOut = true;

		HideDarkPanels();

		Floors = GameObject.FindGameObjectsWithTag("Floor");
		windows = GameObject.FindGameObjectsWithTag("Window");



		ReadWindowItemsData();
		ReadWindowedEnemysData();
		LoadPlayersData();

		InitializeAllFloors();

		sr = ProgressBar.GetComponent<SpriteRenderer>();
	}

	private void CheckControls()
	{
		if (GameConstants.Tutorial.isPaused)
			return;
		// A touch within 60 px of the top-left corner is ignored, so it never counts as a
		// left-side tap.
		if (Input.mousePosition.x <= 60f && Input.mousePosition.y >= Screen.height - 60) 
		{
			return;
		}

		// Input.GetKey reports a held button, so a press that began earlier counts as soon as a
		// wait flag is raised.
		if (WaitForLeftClick)
			if (Input.GetKey(KeyCode.Mouse0))
				if (Input.mousePosition.x < Screen.width / 2)
				{
					IsClick = true;
					WaitForLeftClick = false;
					MovePlayerToLeft();
				}

		if (WaitForRightClick)
			if (Input.GetKey(KeyCode.Mouse0))
				if (Input.mousePosition.x > Screen.width / 2)
				{
					IsClick = true;
					WaitForRightClick = false;
					MovePlayerToRight();
				}
	}

	private void MovePlayerToLeft()
	{
		if (player_script != null)
		{
			player_script.MovePlayerToLeft();
		}
	}

	private void MovePlayerToRight()
	{
		if (player_script != null)
		{
			player_script.MovePlayerToRight();
		}
	}

	/// <summary>
	/// Moves the player right, dims the right half and, with other touch disabled, waits for a tap
	/// on the left; then creates one enemy with side argument 0 and waits 1 s of play before
	/// marking the step done.
	/// </summary>
	IEnumerator Step1()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 1;
		GameConstants.Tutorial.isTouchDisabled = true;

		if (player_script != null)
		{
			player_script.MovePlayerToRight();
		}


		ShowDarkPanelInLeft(false);
		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step1"));
		WaitForLeftClick = true;

		while (GameConstants.Tutorial.isPaused || !IsClick)
			yield return new WaitForSeconds(.2f);

		GameConstants.Tutorial.isTouchDisabled = false;

		IsClick = false;

		HideDarkPanels();

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0);

		// Pause-aware timer: time drops only on unpaused frames, so a full second of play must
		// pass.
		float time = 1f;
		while (time > 0f)
		{
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		currentState = State.Begin;
		GameConstants.Tutorial.isStep1Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	/// <summary>
	/// Mirror of Step1: dims the left half and waits for a tap on the right, but leaves touch
	/// enabled throughout.
	/// </summary>
	IEnumerator Step2()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 2;

		ShowDarkPanelInLeft(true);
		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step2"));
		WaitForRightClick = true;

		while (GameConstants.Tutorial.isPaused || !IsClick)
			yield return new WaitForEndOfFrame();

		IsClick = false;

		HideDarkPanels();

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 1);

		float time = 1f;
		while (time > 0f)
		{
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		currentState = State.Begin;
		GameConstants.Tutorial.isStep2Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	/// <summary>
	/// Sends three enemies with side arguments 0, 1, 0 and third arguments 200, 350, 450, spaced
	/// nextTime (1.5 s) of unpaused time apart.
	/// </summary>
	IEnumerator Step3()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 3;

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step3"));

		float time = 1f;
		while (time > 0f)
		{
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0, 200);

		time = nextTime;
		while (time > 0f)
		{
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 1, 350);

		time = nextTime;
		while (time > 0f)
		{
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0, 450);

		time = nextTime;
		while (time > 0f)
		{
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		currentState = State.Begin;
		GameConstants.Tutorial.isStep3Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	/// <summary>
	/// Shows the red line and waits until isRedLine is set from outside this class; it then resets
	/// that flag, disables touch and dims both halves ahead of Step5.
	/// </summary>
	IEnumerator Step4()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 4;

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step4"));

		RedLine.SetActive(true);

		while (GameConstants.Tutorial.isPaused || !GameConstants.Tutorial.isRedLine)
			yield return new WaitForSeconds(.2f);

		GameConstants.Tutorial.isRedLine = false;

		GameConstants.Tutorial.isTouchDisabled = true;

		darkPanelLeft.SetActive(true);
		darkPanelRight.SetActive(true);

		HideText();

		currentState = State.Begin;
		GameConstants.Tutorial.isStep4Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	/// <summary>
	/// Queues a pot hazard while touch is off, waits 3 s, restores the view and touch, then after 2
	/// s sends two enemies 0.5 s apart with opposite side arguments, 1 then 0.
	/// </summary>
	IEnumerator Step5()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 5;

		// The hazard appears in the left window of the next floor that wraps in Update.
		enemyInLeftSide = true;
		WFPotGenerate = true;

		float time = 3f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		darkPanelLeft.SetActive(false);
		darkPanelRight.SetActive(false);

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step5"));

		GameConstants.Tutorial.isTouchDisabled = false;


		time = 2f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), enemyInLeftSide ? 1 : 0);

		time = 0.5f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), enemyInLeftSide ? 0 : 1);

		time = 1f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		HideText();

		currentState = State.Begin;
		GameConstants.Tutorial.isStep5Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	IEnumerator Step6()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 6;

		// If Step5 left no window hazard, this queues another and gives a floor time to recycle
		// and spawn it. This wait ignores pause, though a pause keeps the floors, and so the hazard,
		// from coming: it then waits on for the hazard, queued again if it came and left meanwhile.
		if (windowEnemy == null)
		{
			enemyInLeftSide = true;
			WFPotGenerate = true;

			yield return new WaitForSeconds(5f);
			while (!windowEnemy)
			{
				WFPotGenerate = true;
				yield return new WaitForSeconds(.2f);
			}
		}

		// With enemyInLeftSide set, the left arrow is attached as a child of the hazard, so it
		// moves and is destroyed with it.
		enemyInLeftSide = true;

		if (enemyInLeftSide)
			Object.Instantiate(Resources.Load("Prefabs/Tutorial/ArrowLeft"), windowEnemy.transform);
		else
			Object.Instantiate(Resources.Load("Prefabs/Tutorial/ArrowRight"), windowEnemy.transform);

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step6"));

		// The loop waits until the player's z passes the hazard's floor, three parents above the
		// hazard instance, by 0.5. It also keeps waiting while no window hazard exists yet, and
		// queues another when the hazard has left the screen meanwhile.
		while (GameConstants.Tutorial.isPaused || (!windowEnemy || player_script.transform.position.z < windowEnemy.transform.parent.parent.parent.position.z + .5f))
		{
			if (!windowEnemy)
				WFPotGenerate = true;
			yield return new WaitForSeconds(.2f);
		}

		HideText();

		yield return new WaitForSeconds(.2f);

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0);

		float time = 1f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		StopCoroutine(Step6());

		currentState = State.Begin;
		GameConstants.Tutorial.isStep6Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	/// <summary>
	/// Queues both a pot and an AC hazard: the pot takes the next wrapped floor on the left, while
	/// FloorDelta 4 holds the AC back until the fourth wrap, when the countdown reaching 0 turns
	/// the side to the right.
	/// </summary>
	IEnumerator Step7()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 7;

		float time = 1.2f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		enemyInLeftSide = true;

		WFPotGenerate = true;
		ACGenerate = true;
		FloorDelta = 4;

		time = 5f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step7"));

		// The AC is recognised by name, matching the enemy ID that ActivateEnemy copies into the
		// object name.
		while (GameConstants.Tutorial.isPaused || !windowEnemy || !windowEnemy.name.Equals("AC"))
			yield return new WaitForSeconds(.2f);

		// The step advances only once the player is past the AC floor and that floor has moved to
		// z 0 or below. An AC that has left the screen meanwhile is queued again.
		while (GameConstants.Tutorial.isPaused || !windowEnemy || player_script.transform.position.z < windowEnemy.transform.parent.parent.parent.position.z + .5f || windowEnemy.transform.parent.parent.parent.position.z > 0)
		{
			if (!windowEnemy)
				ACGenerate = true;
			yield return new WaitForSeconds(.2f);
		}

		HideText();

		time = 1f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 1);

		time = 1f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		StopCoroutine(Step7());

		currentState = State.Begin;
		GameConstants.Tutorial.isStep7Complete = true;
		SaveLoadData.SaveTutorialProgress();
	}

	/// <summary>
	/// Shows a final hint for 3 s, then the finish text and achievement effect, marks the tutorial
	/// and its achievement complete, uploads stats with 1 as first argument, saves and loads
	/// MainMenu.
	/// </summary>
	IEnumerator Step8()
	{
		currentState = State.ProgressOn;

		GameConstants.Tutorial.currentStep = 8;

		float time = nextTime;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step8"));

		float totalTime = 3f;
		float currTime = 0f;

		// currTime grows by 0.2 on every pass, paused or not, so after a pause of 3 s or more the
		// wait ends as soon as the pause is lifted.
		while (GameConstants.Tutorial.isPaused || currTime < totalTime)
		{
			yield return new WaitForSeconds(.2f);
			currTime += .2f;
		}

		ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Finish"));
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), AchievementsStart.transform);
		AchievementEffect ae = go.GetComponent<AchievementEffect>();
		ae.SetImagePath("Textures/Achievements/new/Tutorial");

		time = 2f;
		while (time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!GameConstants.Tutorial.isPaused)
				time -= Time.deltaTime;
		}

		currentState = State.Begin;
		GameConstants.Tutorial.isComplete = true;
		GameConstants.Achievements.TutorialFinished = true;

		InitializeTTT.Instance.UploadTutorialData(1, GameConstants.Tutorial.currentStep, (int)GameConstants.Tutorial.totalTime, GameConstants.Tutorial.deadCntd);
		CalculateAchievements.Calculate(string.Empty);
		SaveLoadData.SaveTutorialProgress();
		SaveLoadData.SaveData();

		SceneManager.LoadScene("MainMenu");
	}

	/// <summary>
	/// Chooses the lowest step whose flag is unset and Step8 once all seven are set; the
	/// currentState check keeps a second coroutine from starting while one is running.
	/// </summary>
	private void ShowTutorialStep()
	{
		if (!GameConstants.Tutorial.isStep1Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step1());
		}
		else if (!GameConstants.Tutorial.isStep2Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step2());
		}
		else if (!GameConstants.Tutorial.isStep3Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step3());
		}
		else if (!GameConstants.Tutorial.isStep4Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step4());
		}
		else if (!GameConstants.Tutorial.isStep5Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step5());
		}
		else if (!GameConstants.Tutorial.isStep6Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step6());
		}
		else if (!GameConstants.Tutorial.isStep7Complete)
		{
			if (currentState == State.Begin)
				StartCoroutine(Step7());
		}
		else if (currentState == State.Begin)
		{
			StartCoroutine(Step8());
		}
	}


	/// <summary>
	/// Plays the achievement effect and holds currentState at EnemyOff for 2 s before setting
	/// EnemyOn.
	/// </summary>
	IEnumerator TutorialFinished()
	{
		currentState = State.EnemyOff;

		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), AchievementsStart.transform);
		AchievementEffect ae = go.GetComponent<AchievementEffect>();
		ae.SetImagePath("Textures/Achievements/new/Tutorial");

		yield return new WaitForSeconds(2f);
		
		currentState = State.EnemyOn;
	}

	/// <summary>
	/// Exactly one side's pointer, point and finger set is shown; true picks the right side.
	/// </summary>
	private void ShowPointerInRight(bool inRight)
	{
		pointerLeft.SetActive(!inRight);
		pointLeft.SetActive(!inRight);
		fingerLeft.SetActive(!inRight);
		pointerRight.SetActive(inRight);
		pointRight.SetActive(inRight);
		fingerRight.SetActive(inRight);
	}

	/// <summary>
	/// Dims one half and points at the other: true shows the left panel and the right pointer set,
	/// as Step2 needs for its right-side tap.
	/// </summary>
	private void ShowDarkPanelInLeft(bool inLeft)
	{
		darkPanelLeft.SetActive(inLeft);
		darkPanelRight.SetActive(!inLeft);

		ShowPointerInRight(inLeft);
	}

	private void HidePointers()
	{
		pointerLeft.SetActive(false);
		pointLeft.SetActive(false);
		fingerLeft.SetActive(false);
		pointerRight.SetActive(false);
		pointRight.SetActive(false);
		fingerRight.SetActive(false);
		HideText();
	}

	/// <summary>
	/// Resets the overlay: both panels, every pointer and the text are switched off.
	/// </summary>
	private void HideDarkPanels()
	{
		darkPanelLeft.SetActive(false);
		darkPanelRight.SetActive(false);

		HidePointers();
		HideText();
	}

	private void ShowText(string msg)
	{
		text.gameObject.SetActive(true);
		text.text = msg;
	}

	private void HideText()
	{
		text.gameObject.SetActive(false);
	}

	private void ChangeProgressBar()
	{
		// The bar animates only when progressTime is non-zero. The field starts at 0, so as written
		// it returns at once.
		if (progressTime == 0f || (currentState != State.ProgressOn && currentState != State.ProgressOff))
			return;

		currentState = State.ProgressOff;

		progressTime -= Time.deltaTime;

		if (progressTime <= 0f)
		{
			progressTime = 0f;
			currentState = State.EnemyOn;
		}

		// With 0.75 s left, 0.75 / 1.5 = 0.5, so the bar turns yellow and is scaled to half width.
		float fractionLeft = progressTime / nextTime;

		if (fractionLeft >= 0.66f)
			sr.color = Color.green;
		else if (fractionLeft >= 0.33f)
			sr.color = Color.yellow;
		else
			sr.color = Color.red;

		ProgressBar.transform.localScale = new Vector3(fractionLeft, 1f, 1f);

	}

	/// <summary>
	/// Every window starts closed with a closed interior, after its children and any leftover
	/// hazard are removed.
	/// </summary>
	private void InitializeAllFloors()
	{
		foreach (GameObject wnd in windows)
		{
			HideAllChildObjects(wnd);
			RegenerateWindow(wnd, false);
			RegenerateInterior(wnd, false);
		}
	}

	private void Update()
	{
		// Total time grows even while paused or after completion, since it is added before the
		// early return.
		GameConstants.Tutorial.totalTime += Time.deltaTime;

		if (Input.GetKeyDown(KeyCode.Escape) && !GameConstants.Tutorial.isComplete)
			PauseClick();

		if (GameConstants.Tutorial.isComplete || GameConstants.Tutorial.isPaused)
			return;
		// The player is looked up by tag each frame until found; until then a tap still clears its
		// wait flag but moves nothing.
		if (player_script == null)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
				player_script = player.GetComponent<Player>();
		}

		ChangeProgressBar();
		ShowTutorialStep();
		CheckControls();

		float floorDelta = Time.deltaTime * Utils.GetNewFloorPosition();
		for (int i = 0; i < Floors.Length; i++)
		{
			GameObject activeFloor = Floors[i];

			activeFloor.transform.position += floorDelta * Vector3.back;

			// A floor past z -3 is moved forward by 6 and regenerated, keeping its overshoot: z
			// -3.1 becomes 2.9, with x and y reset to 0.
			if (activeFloor.transform.position.z < -3.0f)
			{
				activeFloor.transform.position = new Vector3(0f, 0f, 2.0f - (-4.0f - activeFloor.transform.position.z));
				RegenerateFloor(Floors[i]);
			}
		}
	}

	private void RegenerateWindow(GameObject window, bool isWindowOpened)
	{
		if (isWindowOpened)
		{
			Utils.ActivateItem(window, wndowItems.openedWindow.Path, false);
		}
		else
		{
			Utils.ActivateItem(window, wndowItems.closedWindow.Path, false);
		}
	}

	/// <summary>
	/// Places at most one queued hazard in Parent's Enemy child, the pot before the AC, and returns
	/// whether one was placed so the caller opens that window. A flag is cleared even when Parent
	/// has no Enemy child; then nothing spawns and false is returned.
	/// </summary>
	private bool ActivateEnemy(GameObject Parent)
	{
		if (WFPotGenerate)
		{
			WFPotGenerate = false;

			JsonClasses.EnemyParam enemyParam = windowedEnemys.enemysList[0];
			Transform enemyContainer = Parent.transform.Find("Enemy");

			if (enemyContainer != null)
			{
				enemyContainer.gameObject.SetActive(true);

				windowEnemy = Instantiate(Resources.Load(enemyParam.PrefabPath), enemyContainer) as GameObject;
				windowEnemy.name = enemyParam.ID;

				Enemy enemy = windowEnemy.GetComponent<Enemy>();
				if (enemy != null)
				{
					enemy.Initialize(enemyParam);
				}

				return true;
			}
		}
		else if (ACGenerate && FloorDelta == 0)
		{
			ACGenerate = false;

			JsonClasses.EnemyParam enemyParam = windowedEnemys.enemysList[2];
			Transform enemyContainer = Parent.transform.Find("Enemy");

			if (enemyContainer != null)
			{
				enemyContainer.gameObject.SetActive(true);

				windowEnemy = Instantiate(Resources.Load(enemyParam.PrefabPath), enemyContainer) as GameObject;
				windowEnemy.name = enemyParam.ID;

				Enemy enemy = windowEnemy.GetComponent<Enemy>();
				if (enemy != null)
				{
					enemy.Initialize(enemyParam);
				}

				return true;
			}
		}


		return false;
	}

	/// <summary>
	/// Clears both windows, advances the FloorDelta countdown, then offers the chosen side a
	/// hazard; only a window that receives one is opened and given an open interior.
	/// </summary>
	private void RegenerateFloor(GameObject activeFloor)
	{
		GameObject leftWindow = activeFloor.transform.Find("LeftWindow").gameObject;
		GameObject rightWindow = activeFloor.transform.Find("RightWindow").gameObject;

		HideAllChildObjects(leftWindow);
		HideAllChildObjects(rightWindow);

		// When the countdown reaches 0 the hazard side turns right: FloorDelta 1 becomes 0 here
		// and this floor's hazard goes in the right window.
		if (FloorDelta > 0)
		{
			FloorDelta--;
			if (FloorDelta <= 0)
				enemyInLeftSide = false;
		}

		bool isWindowOpened = ActivateEnemy(enemyInLeftSide ? leftWindow : rightWindow);

		RegenerateWindow(leftWindow, enemyInLeftSide && isWindowOpened);
		RegenerateWindow(rightWindow, !enemyInLeftSide && isWindowOpened);

		RegenerateInterior(leftWindow, enemyInLeftSide && isWindowOpened);
		RegenerateInterior(rightWindow, !enemyInLeftSide && isWindowOpened);
	}

	/// <summary>
	/// Deactivates the whole subtree depth first, then destroys any hazards under the Enemy child.
	/// Destroy takes effect at frame end, so childCount and the GetChild indexes stay valid through
	/// the loop.
	/// </summary>
	private void HideAllChildObjects(GameObject obj)
	{
		foreach (Transform child in obj.transform)
		{
			HideAllChildObjects(child.gameObject);
			child.gameObject.SetActive(false);
		}

		Transform enemyContainer = obj.transform.Find("Enemy");

		if (enemyContainer != null)
		{
			int childCount = enemyContainer.childCount;

			for (int i = 0; i < childCount; i++)
			{
				Object.Destroy(enemyContainer.GetChild(i).gameObject);
			}
		}
	}

	private void RegenerateInterior(GameObject window, bool isWindowOpened)
	{
		// Interior scale is design width over screen width; for example a GameConstants.Game.width
		// of 720 on a 1440 px wide screen gives 0.5.
		float thisScale = (float)GameConstants.Game.width / Screen.width;

		if (isWindowOpened)
		{
			int interiorIndex = Utils.RandomRange(0, GameConstants.Interior.interiorsOpen.Length);

			Transform interior_tr = window.transform.Find("Interior");
			interior_tr.localScale = new Vector3(thisScale, thisScale, thisScale);
			interior_tr.gameObject.SetActive(true);
			SpriteRenderer interior_sr = interior_tr.GetComponent<SpriteRenderer>();
			if (interior_sr != null)
			{
				interior_sr.sprite = GameConstants.Interior.interiorsOpen[interiorIndex];
			}
		}
		else
		{
			Transform interior_tr = window.transform.Find("Interior");
			interior_tr.localScale = new Vector3(thisScale, thisScale, thisScale);
			interior_tr.gameObject.SetActive(true);
			SpriteRenderer interior_sr = interior_tr.GetComponent<SpriteRenderer>();
			if (interior_sr != null)
				interior_sr.sprite = GameConstants.Interior.interiorsClosed[Utils.RandomRange(0, GameConstants.Interior.interiorsClosed.Length)];

			// Closed windows also hide the InteriorChunk child.
			window.transform.Find("InteriorChunk").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Toggles pause and the pause window together; Update also calls this on Escape.
	/// </summary>
	public void PauseClick()
	{
		GameConstants.Tutorial.isPaused = !GameConstants.Tutorial.isPaused;
		PauseWindow.SetActive(!PauseWindow.activeSelf);
	}

	/// <summary>
	/// Finishes the tutorial through GameConstants.Tutorial.Finish, uploads the step reached with 3
	/// as first argument, saves and loads MainMenu.
	/// </summary>
	public void QuitTutorial()
	{
		currentState = State.Begin;
		GameConstants.Tutorial.Finish();

		InitializeTTT.Instance.UploadTutorialData(3, GameConstants.Tutorial.currentStep, (int)GameConstants.Tutorial.totalTime, GameConstants.Tutorial.deadCntd);

		SaveLoadData.SaveTutorialProgress();
		SaveLoadData.SaveData();

		SceneManager.LoadScene("MainMenu");
	}

	/// <summary>
	/// Unlike PauseClick, always ends the pause and hides the window.
	/// </summary>
	public void ContinueTutorial()
	{
		GameConstants.Tutorial.isPaused = false;
		PauseWindow.SetActive(false);
	}
}
