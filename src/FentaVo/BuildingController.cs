/*
 * Runs an endless falling building: a pool of floor objects moves toward negative z each frame,
 * and each floor that passes the bottom edge is moved to the top, renamed with the next floor
 * number and refilled. Awake loads window, enemy, bonus, item and floor-spacing data from JSON
 * resources, renders pools of interior sprites through two cameras into temporary render textures,
 * then closes every window. Refilling a floor makes one enemy try, ruled by weighted random choice
 * and floor spacing, and weighted random item tries for the windows, then sets each window's
 * dressing and interior sprite to match. Timed power-up flags in GameConstants also count down in
 * Update.
 */
using UnityEngine;
using JsonClasses;

namespace FentaVo
{
	public class BuildingController : MonoBehaviour 
	{
		/// <summary>
		/// The template window that GenerateInteriorTextures dresses again before each pair of
		/// camera renders.
		/// </summary>
		public GameObject regenerateWindow;
		/// <summary>
		/// FullCamera renders into rt_full for the open and closed interior sprites, and
		/// ChunkCamera renders into rt_chunk for the chunk sprites.
		/// </summary>
		[SerializeField]
		public Camera FullCamera;
		[SerializeField]
		public Camera ChunkCamera;
		[SerializeField]
		public Camera GameCamera;
		private GameObject go1;
		private GameObject go2;
		private GameObject[] windows;
		private WindowItems wndowItems;
		private EnemyFloors enemyFloors;
		/// <summary>
		/// Floor of the last placed enemy and target floor for the next one, where 0 means not set
		/// yet. ActivateEnemy and GenerateBirds keep both.
		/// </summary>
		private int previousEnemyFloor;
		private int nextEnemyFloor;

		/// <summary>
		/// Spacing between enemies, copied from the matching enemyFloors band by UpdateFloorDelta.
		/// Both stay 0 until a band matches.
		/// </summary>
		private int floorDeltaMin;
		private int floorDeltaMax;
		/// <summary>
		/// The last enemy entry picked. It survives across floors and is reused for the second half
		/// of a paired enemy.
		/// </summary>
		private EnemyParam lastEnemy;
		/// <summary>
		/// True between the two halves of a paired enemy, the entries with PrefabPath1 set.
		/// </summary>
		private bool isDoubleEnemy;

		/// <summary>
		/// Unity's overloaded null check treats a destroyed controller as null, so a controller
		/// from a later scene load can take over Instance.
		/// </summary>
		public static BuildingController Instance { get; private set; }
		// Use this for initialization
		private void Awake()
		{
			// FindGameObjectsWithTag returns only active objects. These arrays must be filled
			// before InitializeAllFloors and GenerateBirds walk them.
			windows = GameObject.FindGameObjectsWithTag("Window");
			Floors = GameObject.FindGameObjectsWithTag("Floor");
			parentsHorisontal = GameObject.FindGameObjectsWithTag("HorisontalEnemy");
			// Order matters here. CreateTextures needs both cameras and sets rt_full and rt_chunk,
			// which GenerateInteriorTextures reads. That call and InitializeAllFloors both need
			// wndowItems loaded first.
			ReadWindowItemsData();
			CreateTextures();
			// Makes the interiors when no menu made them before this scene.
			GenerateInteriorTextures();
			ReadWindowedEnemysData();
			ReadBonusesEnemysData();
			ReadWindowedItemsData();
			ReadEnemyFloorsData();
			InitializeAllFloors();
			// The singleton is set only after all setup, so a duplicate controller still runs the
			// whole Awake before it is destroyed. Its OnDestroy then releases its own render
			// textures.
			if(Instance == null)
			{
				Instance = this;
			}
			else if (Instance != this)
			{
				Destroy(gameObject);    
			}
		}

		private void CreateTextures()
		{
			// Multiplying before dividing keeps integer precision. Example: if Game.width were
			// 1000 on a 2000-pixel-wide screen, width = 2000 * 100 / 1000 = 200. The chunk texture
			// uses 79 and 27 in place of 100 and 75.
			int width = Screen.width * 100 / GameConstants.Game.width;
			int height = Screen.height * 75 / GameConstants.Game.height;
			// Uses a 24-bit depth buffer. The textures stay assigned to the cameras so
			// GenerateInteriorTextures can render into them and read back from them.
			rt_full = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
			FullCamera.targetTexture = rt_full;

			width = Screen.width * 79 / GameConstants.Game.width;
			height = Screen.height * 27 / GameConstants.Game.height;
			rt_chunk = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
			ChunkCamera.targetTexture = rt_chunk;
		}

		// The render textures taken in CreateTextures go back to the engine with the controller.
		private void OnDestroy()
		{
			RenderTexture.ReleaseTemporary(rt_full);
			RenderTexture.ReleaseTemporary(rt_chunk);
		}
		//Reading data from JSON file
		private void ReadWindowItemsData()
		{
			//use resources file to load data
			TextAsset wndItemsJson = Resources.Load<TextAsset>("JsonData/WindowItems");
			// wndowItems feeds every window dressing call: the curtain, plank, room, lamp and
			// interior lists.
			wndowItems = JsonUtility.FromJson<WindowItems>(wndItemsJson.text);
			if (wndowItems == null)
				Utils.LOG_ERROR("WindowItems data is empty");
		}
		private void ReadEnemyFloorsData()
		{
			//use resources file to load data
			TextAsset floorsJson = Resources.Load<TextAsset>("JsonData/EnemyFloors");
			// enemyFloors holds floor bands with the Delta_Min and Delta_Max spacing that
			// UpdateFloorDelta copies out for ActivateEnemy.
			enemyFloors = JsonUtility.FromJson<EnemyFloors>(floorsJson.text);
			if (enemyFloors == null)
				Utils.LOG_ERROR("EnemyFloors data is empty");
		}
		//Set curtains enabled false
		private void InitializeAllFloors()
		{
			// Each tagged window starts cleared and closed, with a random closed interior sprite.
			// That sprite comes from the pool GenerateInteriorTextures filled earlier in Awake.
			foreach (GameObject window in windows)
			{
				HideAllChildObjects(window);
				RegenerateWindow(window, false);
				RegenerateInterior(window, false);
			}
		}

		/// <summary>
		/// Recursing before deactivating sets every descendant inactive, at any depth. Reactivating
		/// one item later therefore does not bring back its old sub-items.
		/// </summary>
		private void HideAllChildObjects(GameObject obj)
		{
			//hide all children and delete all children from enemy object
			foreach (Transform child in obj.transform)
			{
				HideAllChildObjects(child.gameObject);
				child.gameObject.SetActive(false);
			}
			// Children of the Enemy holder are spawned enemies and items, so they are destroyed
			// rather than hidden. Destroy takes effect at frame end, so childCount stays the same
			// inside this loop and the index walk reaches every child.
			Transform tEnemy = obj.transform.Find("Enemy");
			if (tEnemy != null)
			{
				for (int i = 0; i < tEnemy.childCount; i++)
				{
					Destroy(tEnemy.GetChild(i).gameObject);
				}
			}
		}

		private void RegenerateInterior(GameObject window, bool isWindowOpened)
		{
			// Interior sprites are built at render texture size, which grows with the screen.
			// Scaling by Game.width over screen width keeps their world size steady. Example: 1000
			// over a 2000-pixel screen gives 0.5.
			float scale = (float)GameConstants.Game.width / Screen.width;
			if (isWindowOpened)
			{
				// One index picks both the full and chunk sprite. Both arrays are filled in the
				// same loop pass, so the two views show the same generated room.
				int index = Utils.RandomRange(0, GameConstants.Interior.interiorsOpen.Length);
				Transform t = window.transform.Find("Interior");
				t.localScale = new Vector3(scale, scale, scale);
				t.gameObject.SetActive(true);
				SpriteRenderer r = t.GetComponent<SpriteRenderer>();
				if (r != null)
					r.sprite = GameConstants.Interior.interiorsOpen[index];
				t = window.transform.Find("InteriorChunk");
				t.localScale = new Vector3(scale, scale, scale);
				t.gameObject.SetActive(true);
				r = t.GetComponent<SpriteRenderer>();
				if (r != null)
					r.sprite = GameConstants.Interior.interiorsOpen_Chunk[index];
			}
			else
			{
				// A closed window shows only a random closed interior, and its chunk view is
				// hidden.
				Transform t = window.transform.Find("Interior");
				t.localScale = new Vector3(scale, scale, scale);
				t.gameObject.SetActive(true);
				SpriteRenderer r = t.GetComponent<SpriteRenderer>();
				if (r != null)
					r.sprite = GameConstants.Interior.interiorsClosed[Utils.RandomRange(0, GameConstants.Interior.interiorsClosed.Length)];
				window.transform.Find("InteriorChunk").gameObject.SetActive(false);
			}
		}

		private void GenerateInteriorTextures()
		{
			// The sprite pools are static in GameConstants and persist across loads of this scene.
			// Once filled, all rendering here is skipped.
			if (GameConstants.Interior.interiorsOpen != null)
				return;
			// Each pass dresses regenerateWindow with random items, renders it and copies the
			// pixels into a new texture and sprite. This makes 100 open variants, each with a
			// chunk twin, and 100 closed variants.
			int generateCount = 100;
			GameConstants.Interior.interiorsOpen = new Sprite[generateCount];
			GameConstants.Interior.interiorsOpen_Chunk = new Sprite[generateCount];
			GameConstants.Interior.interiorsClosed = new Sprite[generateCount];

			for (int i = 0; i < generateCount; i++)
			{
				HideAllChildObjects(regenerateWindow);
				// Calls the one-argument overload, which dresses regenerateWindow rather than a
				// floor window.
				RegenerateInterior(true);
				Texture2D tex = new Texture2D(rt_full.width, rt_full.height, TextureFormat.ARGB32, false);
				// Render draws into the camera's targetTexture at once, and ReadPixels copies from
				// whichever render texture is active. So active must point at rt_full between the
				// two calls, and it is cleared afterward.
				FullCamera.Render();
				RenderTexture.active = rt_full;
				tex.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
				// ReadPixels fills only the CPU copy of the texture. Apply uploads it so the
				// sprite can draw it.
				tex.Apply();
				RenderTexture.active = null;
				// The pivot is centered. A new Texture2D is made on each pass, so each sprite has
				// its own texture.
				GameConstants.Interior.interiorsOpen[i] = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				//================ Generate Texture ===============//
				Texture2D tex2 = new Texture2D(rt_chunk.width, rt_chunk.height, TextureFormat.ARGB32, false);
				// The chunk camera renders the same dressed window in the same pass, so open
				// sprite i and chunk sprite i match.
				ChunkCamera.Render();
				RenderTexture.active = rt_chunk;
				tex2.ReadPixels(new Rect(0, 0, rt_chunk.width, rt_chunk.height), 0, 0);
				tex2.Apply();
				RenderTexture.active = null;
				GameConstants.Interior.interiorsOpen_Chunk[i] = Sprite.Create(tex2, new Rect(0.0f, 0.0f, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));
			}
			// Closed variants need only the full view, because the closed branch of
			// RegenerateInterior(window, bool) hides the chunk view.
			for (int i = 0; i < GameConstants.Interior.interiorsClosed.Length; i++)
			{
				HideAllChildObjects(regenerateWindow);
				RegenerateInterior(false);
				//================ Generate Texture ===============//
				Texture2D tex = new Texture2D(rt_full.width, rt_full.height, TextureFormat.ARGB32, false);
				FullCamera.Render();
				RenderTexture.active = rt_full;
				tex.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
				tex.Apply();
				RenderTexture.active = null;
				GameConstants.Interior.interiorsClosed[i] = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
		}

		private void RegenerateInterior(bool isWindowOpened)
		{
			// The curtain comes from the open or closed list, which decides how the rendered room
			// reads.
			if (isWindowOpened)
				Utils.ActivateItem(regenerateWindow, wndowItems.openedWindow.curtainList[Utils.RandomRange(0, wndowItems.openedWindow.curtainList.Length)].Path, true);
			else
				Utils.ActivateItem(regenerateWindow, wndowItems.closedWindow.curtainList[Utils.RandomRange(0, wndowItems.closedWindow.curtainList.Length)].Path, true);
			// Every roomList entry is shown on each pass. The curtain, the lamp and the interior
			// set are single random picks.
			foreach (JsonClasses.Item item in wndowItems.roomList)
			{
				Utils.ActivateItem(regenerateWindow, item.Path);
			}
			Utils.ActivateItem(regenerateWindow, wndowItems.lampList[Utils.RandomRange(0, wndowItems.lampList.Length)].Path, true);
			// A single index selects one interior set, and its Left, Center and Right paths are
			// all shown together.
			int index = Utils.RandomRange(0, wndowItems.interiorList.Length);
			Utils.ActivateItem(regenerateWindow, wndowItems.interiorList[index].Left, true);
			Utils.ActivateItem(regenerateWindow, wndowItems.interiorList[index].Center, true);
			Utils.ActivateItem(regenerateWindow, wndowItems.interiorList[index].Right, true);
		}

		private void RegenerateWindow(GameObject window, bool isWindowOpened)
		{
			if (isWindowOpened)
				Utils.ActivateItem(window, wndowItems.openedWindow.Path);
			else
			{
				Utils.ActivateItem(window, wndowItems.closedWindow.Path);
				// The nested checks allow a plank only on a closed window whose Enemy holder
				// exists and has no children. A missing holder means no plank.
				if(window.transform.Find("Enemy") != null)
				if(window.transform.Find("Enemy").childCount == 0)
				if (IsPlankPossible())
						Utils.ActivateItem(window, wndowItems.closedWindow.plankList[Utils.RandomRange(0, wndowItems.closedWindow.plankList.Length)].Path);
			}
		}

		private bool IsPlankPossible()
		{
			if (wndowItems.closedWindow.plankPossibilities != null)
			{
				float possibility = 0;
				foreach (Possibilities pos in wndowItems.closedWindow.plankPossibilities)
				{
					// Bands are matched against GameConstants.MaxFloor, with both ends inclusive,
					// and the first matching band wins.
					if (pos.Floor_Min <= GameConstants.MaxFloor && pos.Floor_Max >= GameConstants.MaxFloor)
					{
						possibility = pos.Possibility;
						break;
					}
				}
				float value = Utils.RandomRange(0f, 100f);
				// The plank appears when the rolled value is below the band's Possibility, a chance in
				// percent. A band set to 0, or no matching band, never gives a plank.
				if (possibility > 0 && value < possibility)
					return true;
			}
			return false;
		}

		private void UpdateFloorDelta()
		{
			foreach (SkipFloor floor in enemyFloors.enemyFloors)
			{
				// These bands are half-open: Floor_Min is inclusive and Floor_Max is exclusive.
				// Example: with bands 0-50 and 50-100, floor 50 falls in the second. When no band
				// matches, the previous deltas stay.
				if (floor.Floor_Min <= GameConstants.MaxGeneratedFloor && floor.Floor_Max > GameConstants.MaxGeneratedFloor)
				{
					floorDeltaMin = floor.Delta_Min;
					floorDeltaMax = floor.Delta_Max;
					break;
				}
			} 
		}

		//Regenerate window,enemy,enemy and interiors after floor is outside screen
		private void RegenerateFloor(GameObject activeFloor, GameObject[] Floors)
		{
			// Both windows are cleared before any new choice, so old enemies and items are gone
			// before the floor is refilled.
			GameObject leftWindow = activeFloor.transform.Find("LeftWindow").gameObject;
			GameObject rightWindow = activeFloor.transform.Find("RightWindow").gameObject;
			HideAllChildObjects(leftWindow);
			HideAllChildObjects(rightWindow);
			HideTruckMan(activeFloor);
			HideScosser(activeFloor);
			// UpdateFloorDelta must run before ActivateEnemy reads floorDeltaMin and
			// floorDeltaMax.
			UpdateFloorDelta();
			// Both checks run even when the first is true, and each may spawn its helper on this
			// floor. On either kind of helper floor, both windows are closed with no enemy or
			// item.
			bool isTruckManFloor = IsTruckManFloor(activeFloor);
			bool isScosserFloor = IsScosserFloor(activeFloor);
			if (!isTruckManFloor && !isScosserFloor)
			{
				// One random side gets the enemy try. The other side always gets an item try, and
				// the enemy side gets one too when no enemy was placed. A horizontal enemy also
				// counts as placed, so its side stays free of items and opens.
				bool isEnemyOnLeft = Utils.RandomBool();
				bool isEnemyActivated = ActivateEnemy(isEnemyOnLeft ? leftWindow : rightWindow);
				bool isLeftItemActivated = isEnemyActivated && isEnemyOnLeft ? false : ActivateItem(leftWindow);
				bool isRightItemActivated = isEnemyActivated && !isEnemyOnLeft ? false : ActivateItem(rightWindow);
				
				bool isLeftWindowOpened = (isEnemyOnLeft && isEnemyActivated) || isLeftItemActivated;
				bool isRightWindowOpened = (!isEnemyOnLeft && isEnemyActivated) || isRightItemActivated;

				// While no enemy has ever been picked, lastEnemy is null and neither window is
				// redressed. When the enemy just placed has ID "AC", only the side opposite it is
				// redressed, and its own side keeps the cleared state.
				if (lastEnemy != null)
				{
					if (!lastEnemy.ID.Equals("AC") || !isEnemyActivated || !isEnemyOnLeft)
					{
						RegenerateWindow(leftWindow, isLeftWindowOpened);
						RegenerateInterior(leftWindow, isLeftWindowOpened);
					}
				}

				if (lastEnemy != null)
				{
					if (!lastEnemy.ID.Equals("AC") || !isEnemyActivated || isEnemyOnLeft)
					{
						RegenerateWindow(rightWindow, isRightWindowOpened);
						RegenerateInterior(rightWindow, isRightWindowOpened);
					}
				}
			}
			else
			{
				RegenerateWindow(leftWindow, false);
				RegenerateWindow(rightWindow, false);
				RegenerateInterior(leftWindow, false);
				RegenerateInterior(rightWindow, false);
			}
		}
			
		// Update is called once per frame
		void Update () 
		{
			// Nothing moves or counts down after game over.
			if (GameConstants.isGameOver)
				return;
			if (GameConstants.isEnergy)
			{
				// Energy ends once its timer drops below zero, and SetDefaultCustomSpeed then
				// resets the energy speed bonus to 0.
				GameConstants.EnergyTime -= Time.deltaTime;
				if (GameConstants.EnergyTime < 0)
				{
					GameConstants.isEnergy = false;
					SetDefaultCustomSpeed();
				}
			}
			// The shield and revive timers tick only while positive, and each flag clears on the
			// frame its timer goes below zero. A timer that sits at exactly 0 leaves its flag on.
			if (GameConstants.isGodModeShield && GameConstants.GodModeShieldTime > 0)
			{
				GameConstants.GodModeShieldTime -= Time.deltaTime;
				if (GameConstants.GodModeShieldTime < 0)
				{
					GameConstants.isGodModeShield = false;
				}
			}
			if (GameConstants.isGodModeRevive && GameConstants.GodModeReviveTime > 0)
			{
				GameConstants.GodModeReviveTime -= Time.deltaTime;
				if (GameConstants.GodModeReviveTime < 0)
				{
					GameConstants.isGodModeRevive = false;
				}
			}
			if (GameConstants.isCrazyMoney)
			{
				GameConstants.CrazyMoneyTime -= Time.deltaTime;
				if (GameConstants.CrazyMoneyTime < 0)
				{
					GameConstants.isCrazyMoney = false;
				}
			}
			//Give floors downward movement
			float addPosition = Time.deltaTime * Utils.GetNewFloorPosition();
			foreach (GameObject floor in Floors)
			{
				floor.transform.position += addPosition * Vector3.back;
				//After floor is outside screen move it up and regenerate it
				if (floor.transform.position.z < GameConstants.Game.UnityScreenMin)
				{
					// Wraps the floor fentavo while keeping how far it overshot the bottom
					// edge, so spacing between floors stays constant. Example: a floor at z = -4.3
					// lands at 4 - 0.3 = 3.7. This holds only while each floor moves less than the
					// whole range in one frame.
					floor.transform.position = new Vector3(0, 0, GameConstants.Game.UnityScreenMax - (GameConstants.Game.UnityScreenMin - floor.transform.position.z));
					// MaxGeneratedFloor is raised before RegenerateFloor, so every rule in the
					// refill sees the new floor number. The object name is set to that number,
					// which HideTruckMan and HideScosser compare later.
					floor.name = (++GameConstants.MaxGeneratedFloor).ToString();
					RegenerateFloor(floor, Floors);
				}
			}
		}

		private void SetDefaultCustomSpeed()
		{
			GameConstants.Speed.ENERGY_SPEED = 0f;
		}

		private bool IsTruckManFloor(GameObject activeFloor)
		{
			// The two floors after TruckManFloor also count as helper floors, so they stay free of
			// enemies and items. When isTruckManShowed is set, TruckManFloor itself returns false,
			// but the next two floors still return true.
			if (GameConstants.MaxGeneratedFloor == GameConstants.TruckManFloor + 1 ||
				GameConstants.MaxGeneratedFloor == GameConstants.TruckManFloor + 2)
			{
				return true;
			}
			else if (GameConstants.MaxGeneratedFloor == GameConstants.TruckManFloor && !GameConstants.isTruckManShowed)
			{
				GameObject truckman = (GameObject)Instantiate(Resources.Load("Prefabs/TruckMan/Truckman1"), activeFloor.transform);
				truckman.name = "TruckMan";
				return true;
			}

			return false;
		}

		private bool IsScosserFloor(GameObject activeFloor)
		{
			// Follows the same three-floor rule as IsTruckManFloor, using ScosserFloor and
			// isScosserShowed.
			if (GameConstants.MaxGeneratedFloor == GameConstants.ScosserFloor + 1 ||
				GameConstants.MaxGeneratedFloor == GameConstants.ScosserFloor + 2)
			{
				return true;
			}
			else if (GameConstants.MaxGeneratedFloor == GameConstants.ScosserFloor && !GameConstants.isScosserShowed)
			{
				GameObject scosser = (GameObject)Instantiate(Resources.Load("Prefabs/Scosser/Scosser1"), activeFloor.transform);
				scosser.name = "Scosser";
				return true;
			}

			return false;
		}

		private void HideTruckMan(GameObject activeFloor)
		{
			// The helper is found by the floor name compared against TruckManFloor plus
			// DefaultFloor, under the name "TruckMan" that IsTruckManFloor gives it.
			if (activeFloor.name.Equals((GameConstants.TruckManFloor + GameConstants.DefaultFloor).ToString()))
			{
				Transform truckMan = activeFloor.transform.Find("TruckMan");
				if (truckMan != null)
				{
					Destroy(truckMan.gameObject);
				}
			}
		}

		private void HideScosser(GameObject activeFloor)
		{
			if (activeFloor.name.Equals((GameConstants.ScosserFloor + GameConstants.DefaultFloor).ToString()))
			{
				Transform scosser = activeFloor.transform.Find("Scosser");
				if (scosser != null)
				{
					Destroy(scosser.gameObject);
				}
			}
		}

		private void ReadWindowedEnemysData()
		{
			//use resources file to load data
			TextAsset wndEnemysJson = Resources.Load<TextAsset>("JsonData/WindowEnemys");
			// windowedEnemys is the weighted pool GetEnemyIndex draws from. bonusesEnemys is drawn
			// uniformly in ActivateEnemy.
			windowedEnemys = JsonUtility.FromJson<Enemys>(wndEnemysJson.text);
			if (windowedEnemys == null)
				Utils.LOG_ERROR("WindowedEnemys data is empty");
		}

		private void ReadBonusesEnemysData()
		{
			//use resources file to load data
			TextAsset bonusesEnemysJson = Resources.Load<TextAsset>("JsonData/BonusesEnemy");
			bonusesEnemys = JsonUtility.FromJson<Enemys>(bonusesEnemysJson.text);
			if (bonusesEnemys == null)
				Utils.LOG_ERROR("BonusesEnemy data is empty");
		}

		private int GetEnemyIndex()
		{
			// Picks by weight: a value is drawn in 0..sum and matched against cumulative ranges,
			// with the lower index winning on a shared boundary. Example: weights 2, 0 and 3 sum
			// to 5; a value of 2.5 skips 0..2 and 2..2 and lands on index 2. An empty list returns
			// -1.
			float[] possibilities = new float[windowedEnemys.enemysList.Length];
			float sum = 0;
			for (int i = 0; i < windowedEnemys.enemysList.Length; i++)
			{
				possibilities[i] = windowedEnemys.enemysList[i].Possibility;
				sum += possibilities[i];
			}
			float value = Utils.RandomRange(0f, sum);
			sum = 0;
			for (int i = 0; i < possibilities.Length; i++)
			{
				if (sum <= value && value <= sum + possibilities[i])
					return i;
				sum += possibilities[i];
			}
			return -1;
		}

		private bool ActivateEnemy(GameObject Parent)
		{
			// With isDoubleEnemy set, spacing and picking are skipped and lastEnemy is reused, so
			// the second half of a pair comes on the next floor that makes an enemy try.
			if(!isDoubleEnemy)
			{
				// Enemy spacing works like this. After an enemy on floor P, none may appear before
				// P + floorDeltaMin. After that, a target of P plus a roll between the deltas is
				// kept until an enemy is placed. Example: P 10 with a roll of 3 gives 13. A
				// previousEnemyFloor of 0 leaves the gate open.
				if(previousEnemyFloor!=0 && previousEnemyFloor + floorDeltaMin > GameConstants.MaxGeneratedFloor)
				{
					return false;
				}
				if(nextEnemyFloor == 0 && previousEnemyFloor != 0)
				{
					nextEnemyFloor = previousEnemyFloor + Utils.RandomRange(floorDeltaMin, floorDeltaMax);
				}
				if(GameConstants.MaxGeneratedFloor < nextEnemyFloor)
				{
					return false;
				}
				// A pending bonus enemy waits, and the floor gets a windowed enemy, while no entry
				// of the bonus list can pass the reroll below.
				if (GameConstants.BonusesEnemyCount > 0 && System.Array.Exists(bonusesEnemys.enemysList, e =>
					e.MinFloor + GameConstants.FirstFloor <= GameConstants.MaxGeneratedFloor &&
					!(GameConstants.EnemyRules.ContainsKey(e.ID) ? GameConstants.EnemyRules[e.ID] : e.OnlyOneOnScreen)))
				{
					// Each bonus pick uses up one pending bonus.
					GameConstants.BonusesEnemyCount--;
					bool isFloorReached;
					// Rerolls until the picked bonus enemy is allowed at this height and its ID is
					// in EnemyRules with a false value. An ID seen for the first time is only
					// registered, and the loop rolls again.
					do
					{
						int index = Utils.RandomRange(0, bonusesEnemys.enemysList.Length);
						lastEnemy = bonusesEnemys.enemysList[index];
						// MinFloor counts from GameConstants.FirstFloor. Example: MinFloor 5 with
						// FirstFloor 10 allows the entry from floor 15 on.
						isFloorReached = lastEnemy.MinFloor + GameConstants.FirstFloor <= GameConstants.MaxGeneratedFloor;
						if (isFloorReached)
						{
							if (!GameConstants.EnemyRules.ContainsKey(lastEnemy.ID))
							{
								GameConstants.EnemyRules.Add(lastEnemy.ID, lastEnemy.OnlyOneOnScreen);
							}
							else if (!GameConstants.EnemyRules[lastEnemy.ID])
							{
								break;
							}
						}
					}
					while (true);
					// The "DON'T PANIC" entry is not spawned here. It is stored in GameConstants
					// with isWhale_petun set and reported as placed, and previousEnemyFloor and
					// nextEnemyFloor stay unchanged.
					if (lastEnemy.ID.Equals("DON'T PANIC"))
					{
						GameConstants.isWhale_petun = true;
						GameConstants.Whale_petun_Param = lastEnemy;
						return true;
					}
				}
				else
				{
					bool isFloorReached;
					do
					{
						// Unlike the bonus loop, an ID seen for the first time is registered and
						// taken at once. Entries too high for this floor, or with a true rule, are
						// rolled again. Only an index of -1 ends the loop with no enemy.
						int index = GetEnemyIndex();
						if (index == -1)
						{
							return false;
						}
						lastEnemy = windowedEnemys.enemysList[index];
						isFloorReached = lastEnemy.MinFloor + GameConstants.FirstFloor <= GameConstants.MaxGeneratedFloor;
						if (isFloorReached)
						{
							if (!GameConstants.EnemyRules.ContainsKey(lastEnemy.ID))
							{
								GameConstants.EnemyRules.Add(lastEnemy.ID, lastEnemy.OnlyOneOnScreen);
								break;
							}
							if (!GameConstants.EnemyRules[lastEnemy.ID])
							{
								break;
							}
						}
					}
					while (true);
				}

			}
			// A HORISONTAL pick skips the window's Enemy holder, and GenerateBirds does its own
			// spacing bookkeeping.
			if(lastEnemy.EnemyType == EnemyParam.ENEMY_TYPE.HORISONTAL)
			{
				GenerateBirds();
				return true;
			}
			// Without an Enemy holder no enemy is placed, and previousEnemyFloor and
			// nextEnemyFloor stay unchanged.
			Transform tEnemy = Parent.transform.Find("Enemy");
			if (tEnemy != null)
			{
				tEnemy.gameObject.SetActive(true);
				GameObject monster;
				// A single enemy uses PrefabPath and clears nextEnemyFloor, so the spacing gate
				// rolls a fresh target from this floor. An AC component is initialized when the
				// prefab has one. Only entries without a Spawn value take their ID as the object
				// name.
				if (string.IsNullOrEmpty(lastEnemy.PrefabPath1))
				{
					monster = (GameObject)Instantiate(Resources.Load(lastEnemy.PrefabPath), tEnemy);
					nextEnemyFloor = 0;
					AC acMonster = monster.GetComponent<AC>();
					if (acMonster != null)
						acMonster.Initialize(lastEnemy);
					if (!string.IsNullOrEmpty(lastEnemy.Spawn))
					{
						SpawnObject spawnObject = monster.GetComponent<SpawnObject>();
						if (spawnObject != null)
							spawnObject.CreateSpawnObject(lastEnemy, monster);
					}
					else
					{
						monster.name = lastEnemy.ID;
					}
				}
				else
				{
					// Paired enemies alternate. The first call spawns PrefabPath1 and turns
					// isDoubleEnemy on, and the next spawns PrefabPath and turns it off. Each sets
					// nextEnemyFloor from the entry's own FloorDeltaMin and FloorDeltaMax.
					// Example: at floor 20, a roll of 3 gives 23.
					string prefabPath = isDoubleEnemy?lastEnemy.PrefabPath:lastEnemy.PrefabPath1;
					monster = (GameObject)Instantiate(Resources.Load(prefabPath), tEnemy);
					monster.name = prefabPath;
					SpawnObject spawnObject = monster.GetComponent<SpawnObject>();
					if (spawnObject != null)
						spawnObject.CreateSpawnObject(lastEnemy, monster);
					nextEnemyFloor = GameConstants.MaxGeneratedFloor + Utils.RandomRange(lastEnemy.FloorDeltaMin,lastEnemy.FloorDeltaMax);
					isDoubleEnemy = !isDoubleEnemy;
				}
				Enemy em = monster.GetComponent<Enemy>();
				if (em != null)
					em.Initialize(lastEnemy);
			}
			else
			{
				return false;
			}
			// This line is reached only after a spawn under a holder. The horizontal and "DON'T
			// PANIC" paths return earlier.
			previousEnemyFloor = GameConstants.MaxGeneratedFloor;
			return true;
		}

		/// <summary>
		/// Awake replaces any inspector value with the active objects tagged Floor.
		/// </summary>
		[SerializeField]
		private GameObject[] Floors;
		private RenderTexture rt_full;
		private RenderTexture rt_chunk;
		private Enemys windowedEnemys;
		private Enemys bonusesEnemys;
		/// <summary>
		/// Parents for GenerateBirds, which picks one at random for each group.
		/// </summary>
		private GameObject[] parentsHorisontal;

		private void GenerateBirds()
		{
			GameObject Parent = parentsHorisontal[Utils.RandomRange(0, parentsHorisontal.Length)];
			// The count comes from Utils.RandomRange(1, 4). Bird i sits at local position (-0.7 i,
			// i, 0), so each one is offset from the one before it.
			int count = Utils.RandomRange(1, 4);
			for (int i = 0; i < count; i++)
			{
				GameObject monster = (GameObject)Instantiate(Resources.Load(lastEnemy.PrefabPath), Parent.transform);
				monster.name = lastEnemy.ID;
				Enemy em = monster.GetComponent<Enemy>();
				em.Initialize(lastEnemy);
				monster.transform.localPosition = new Vector3(-i * 0.7f,i, 0);
			}
			nextEnemyFloor = 0;
			// previousEnemyFloor is pushed ahead by the bird count. Example: three birds at floor
			// 30 set it to 33, and with floorDeltaMin 2 no enemy may appear before floor 35.
			previousEnemyFloor = GameConstants.MaxGeneratedFloor + count;
		}

		private JsonClasses.Items windowedItems;
		private void ReadWindowedItemsData()
		{
			//use resources file to load data
			TextAsset wndItemsJson = Resources.Load<TextAsset>("JsonData/WindowedItems");
			// windowedItems is the list GetItemIndex weighs and ActivateItem spawns from.
			windowedItems = JsonUtility.FromJson<JsonClasses.Items>(wndItemsJson.text);
			if (windowedItems == null)
				Utils.LOG_ERROR("WindowedItems data is empty");
		}

		//Make item enabled on specified parent
		private bool ActivateItem(GameObject Parent)
		{
			// An index of -1 means the roll landed past the summed weights, and the window gets no
			// item.
			int index = GetItemIndex();
			if (index == -1)//for only objects  item have possibilities
				return false;
			// Katana and Helmet spawns are counted so that IsKatanaPossible and IsHelmetPossible
			// can cap held plus generated copies.
			if (windowedItems.itemsList[index].ID.Equals("Katana"))
			{
				GameConstants.KatanaGenerated++;
			}
			if (windowedItems.itemsList[index].ID.Equals("Helmet"))
			{
				GameConstants.HelmetGenerated++;
			}
			if (windowedItems.itemsList[index].ID.Equals("Money"))
			{
				windowedItems.itemsList[index].Money = windowedItems.itemsList[index].Money;
			}
			//activate enemey
			Transform tEnemy = Parent.transform.Find("Enemy");
			tEnemy.gameObject.SetActive(true);
			//create enemy game object
			if (windowedItems.itemsList[index].ID.Equals("Money"))
			{
				// Money uses a prefab chosen from its computed value, and other items use their
				// own PrefabPath.
				itemObject = (GameObject)Instantiate(Resources.Load(GetMoneyPrefab(windowedItems.itemsList[index])), tEnemy);
			}
			else
			{
				itemObject = (GameObject)Instantiate(Resources.Load(windowedItems.itemsList[index].PrefabPath), tEnemy);
			}
			// The prefab must carry a FentaVo.Item component, which receives the item's data
			// entry.
			itemObject.GetComponent<FentaVo.Item>().Initialize(windowedItems.itemsList[index]);
			return true;
		}

		private bool IsKatanaPossible()
		{
			if (!GameConstants.isKatanaEnabled)
				return false;
			// Both the held count and held plus generated must stay under the slot total. Example:
			// 2 slots plus 1 from achievements gives 3. Holding 1 with 1 generated passes, since 2
			// < 3, but holding 1 with 2 generated fails.
			return GameConstants.Katana < GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc &&
				GameConstants.Katana + GameConstants.KatanaGenerated < GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
		}

		private bool IsHelmetPossible()
		{
			if (!GameConstants.isHelmetEnabled)
				return false;
			// Applies the same cap as IsKatanaPossible, for helmets.
			return GameConstants.Helmet < GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc &&
				GameConstants.Helmet + GameConstants.HelmetGenerated < GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
		}

		private int GetItemIndex()
		{
			if (GameConstants.isCrazyMoney)
			{
				// With isCrazyMoney on, the first list entry is always picked, without a roll.
				return 0;
			}
			float[] possibilities = new float[windowedItems.itemsList.Length];
			float sum = 0;
			//for every item there is different parameters affects possibility
			for (int i = 0; i < windowedItems.itemsList.Length; i++)
			{
				// Weights depend on ID. Energy and Box add cheat offsets to their base, while
				// Money, Katana and Helmet use floor bands. A blocked Katana or Helmet, or any
				// other ID, keeps weight 0.
				if (windowedItems.itemsList[i].ID.Equals("Energy"))
				{
					possibilities[i] = windowedItems.itemsList[i].Possibility + GameConstants.Cheats.EnergyPossibility;
					sum += possibilities[i];
				}else
				if (windowedItems.itemsList[i].ID.Equals("Box"))
				{
					possibilities[i] = windowedItems.itemsList[i].Possibility + GameConstants.Cheats.BoxPossibility;
					sum += possibilities[i];
				}
				if (windowedItems.itemsList[i].ID.Equals("Money"))
				{
					possibilities[i] = GetMoneyPossibility(windowedItems.itemsList[i].possibilities);
					sum += possibilities[i];
				}
				if (windowedItems.itemsList[i].ID.Equals("Katana"))
				{
					if (!IsKatanaPossible())
					{
						possibilities[i] = 0;
					}
					else
					{
						possibilities[i] = GetKatanaPossibility(windowedItems.itemsList[i].possibilities);
						sum += possibilities[i];
					}
				}
				if (windowedItems.itemsList[i].ID.Equals("Helmet"))
				{
					if (!IsHelmetPossible())
					{
						possibilities[i] = 0;
					}
					else
					{
						possibilities[i] = GetHelmetPossibility(windowedItems.itemsList[i].possibilities);
						sum += possibilities[i];
					}
				}
			}
			// Unlike GetEnemyIndex, the roll covers 0..100 rather than 0..sum, so the weights act
			// as percents and the rest means no item. Example: weights 25, 10 and 5; a roll of 50
			// gives -1, and 30 picks the second. Weight past a running total of 100 is never
			// reached.
			float value = Utils.RandomRange(0f, 100f);
			if (value > sum)
			{
				return -1;
			}
			sum = 0;
			for (int i = 0; i < possibilities.Length; i++)
			{
				if (sum <= value && value <= sum + possibilities[i])
					return i;
				sum += possibilities[i];
			}
			return -1;
		}

		private GameObject itemObject;

		private float GetMoneyPossibility(Possibilities[] possibilities)
		{
			// The first band containing MaxGeneratedFloor, with inclusive ends, gives the weight.
			// With no match the weight falls back to 25.
			foreach (var p in possibilities)
			{
				if (p.Floor_Min <= GameConstants.MaxGeneratedFloor &&
					GameConstants.MaxGeneratedFloor <= p.Floor_Max)
				{
					return p.Possibility;
				}
			}
			return 25.0F;
		}

		private float GetKatanaPossibility(Possibilities[] possibilities)
		{
			// Uses the same band lookup as GetMoneyPossibility, with a fallback weight of 1.
			foreach (var p in possibilities)
			{
				if (p.Floor_Min <= GameConstants.MaxGeneratedFloor &&
					GameConstants.MaxGeneratedFloor <= p.Floor_Max)
				{
					return p.Possibility;
				}
			}
			return 1.0F;
		}

		private float GetHelmetPossibility(Possibilities[] possibilities)
		{
			// Uses the same band lookup, with a fallback weight of 1, for helmets.
			foreach (var p in possibilities)
			{
				if (p.Floor_Min <= GameConstants.MaxGeneratedFloor &&
					GameConstants.MaxGeneratedFloor <= p.Floor_Max)
				{
					return p.Possibility;
				}
			}
			return 1.0F;
		}

		private string GetMoneyPrefab(JsonClasses.ItemParams item)
		{
			// Money_Mult is scaled by 10 and truncated to an integer before multiplying, then
			// divided by 10 again. Example: Money 10 with Money_Mult 1.25 and MoneyMultiplier 2
			// gives 10 * 12 * 2 / 10 = 24.
			int moneyValue = item.Money * (int)(GameConstants.AchievementSkills.Money_Mult*10) * GameConstants.Shop.MoneyMultiplier;
			moneyValue /= 10;
			if (GameConstants.isCrazyMoney)
			{
				// Crazy money multiplies after the division by 10, so this factor is not
				// truncated.
				moneyValue *= GameConstants.Shop.MoneyMultiplier2;
			}
			// The first range Money_Min..Money_Max that holds the value wins. Example: ranges 0-20
			// and 21-50 with a value of 24 pick the second. A value in no range falls back to the
			// last entry's prefab.
			foreach (var possibility in item.possibilities)
			{
				if(possibility.Money_Min<= moneyValue && moneyValue <= possibility.Money_Max)
				{
					return possibility.PrefabPath;
				}
			}
			return item.possibilities[item.possibilities.Length-1].PrefabPath;
		}
	}
}
