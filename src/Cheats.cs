/*
 * Builds the cheat menu, one CheatItem row per editable value plus a god-mode toggle. Rows commit
 * their values only when disabled, so each exit path disables the row container before saving. The
 * exit paths are rebuilding the list, starting a game and returning to settings. Escape takes the
 * same path as the settings button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Cheats : MonoBehaviour {
	public Transform content; 
	public Toggle GodMode;
	
	void Start () {
		// Builds the rows once, from the values current when the scene starts.
		AddItems();
	}
	
	/// <summary>
	/// Iterates backwards because children are being destroyed while indexed. Each row is disabled
	/// first, so it writes its value back now rather than at the deferred destruction.
	/// </summary>
	void RemoveItems () {
		for(int i = content.childCount - 1; i >= 0; --i) {
			content.GetChild(i).gameObject.SetActive(false);
			Destroy(content.GetChild(i).gameObject);
		}
	}
	
	void AddItems () {
		GodMode.isOn = GameConstants.Cheats.GodMode;
		GameObject go;
		CheatItem it;
		// Each row is a fresh copy of the prefab under the content container, given the current
		// value and the label its CheatItem uses as its key.
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Money, "Money");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Katana, "Katana");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Helmet, "Helmet");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.MaxFloor, "Start Floor (-8)");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.DeadCntr, "Deads");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.ManCntr, "Man kills");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.TitsCntr, "Tits kills");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.CatCntr, "Cat kills");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.BrickCntr, "Bricks destroy");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.BottleCntr, "Bottle destroy");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Achievements.WFPotCntr, "Flower Hater");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Cheats.EnergyPossibility, "Energy Possibility +");
		go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
		it = go.GetComponent<CheatItem>();
		it.Initialize(GameConstants.Cheats.BoxPossibility, "Box Possibility +");
	}

	/// <summary>
	/// The old rows are removed before GameConstants.Cheats.Clear, so their write-back happens
	/// first and the cleared values stand. The new rows then show the cleared values, and the
	/// result is saved.
	/// </summary>
	public void ClearCheats() {
		RemoveItems();
		GameConstants.Cheats.Clear();
		AddItems();
		FentaVo.SaveLoadData.SaveData();
	}

	public void StartGame() {
		// The god-mode toggle is read only when leaving the menu.
		GameConstants.Cheats.GodMode = GodMode.isOn;
		// Counts the started game and saves before the per-game data is cleared.
		GameConstants.Statistics.GamesCntr++;
		FentaVo.SaveLoadData.SaveData();
		GameConstants.ClearGameData();
		// The rows write their values back when disabled: after the clear, so that the start floor
		// holds, and before a second save, so that the edits are kept.
		content.gameObject.SetActive(false);
		FentaVo.SaveLoadData.SaveData();
		// Players who have not finished the tutorial are sent to it instead of the game.
		if(GameConstants.Tutorial.isComplete) {
			SceneManager.LoadScene("Game");
		}
		else {
			SceneManager.LoadScene("Tutorial");
		}
	}
	
	public  void MainMenu() {
		GameConstants.Cheats.GodMode = GodMode.isOn;
		// The rows write their values back when disabled, so they are disabled before the save.
		content.gameObject.SetActive(false);
		FentaVo.SaveLoadData.SaveData();
		SceneManager.LoadScene("Settings");
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			MainMenu();
		}
	}
}
