/*
 * Implements one editable row of the cheat menu. Initialize shows a label and a number and stores
 * the label as the row's key. When the row is disabled it parses its input field and writes the
 * value into the GameConstants field matching that key.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatItem : MonoBehaviour {
	public Text description;
	public InputField Count;
	/// <summary>
	/// Set to the label text; OnDisable compares it exactly, so labels must match the strings
	/// tested there.
	/// </summary>
	string ID;
	
	public void Initialize(int number, string text) {
		description.text = text;
		Count.text = number.ToString();
		ID = text;
	}
	
	/// <summary>
	/// If the text is not a valid integer, the parse throws, the exception is swallowed and the
	/// counter keeps its previous value.
	/// </summary>
	void SetInt(ref int counter) {
		try {
			counter = int.Parse(Count.text);
		}
		catch {}
	}
	
	/// <summary>
	/// Runs whenever the row or its parent is deactivated, which is how the menu commits edits.
	/// </summary>
	void OnDisable() {
		if(ID.Equals("Money")) {
			SetInt(ref GameConstants.Money);
		}
		if(ID.Equals("Katana")) {
			SetInt(ref GameConstants.Katana);
			// A positive katana or helmet count also turns that item on; a zero count leaves the
			// flag as it was.
			if(GameConstants.Katana > 0)
				GameConstants.isKatanaEnabled = true;
		}
		if(ID.Equals("Helmet")) {
			SetInt(ref GameConstants.Helmet);
			if(GameConstants.Helmet > 0)
				GameConstants.isHelmetEnabled = true;
		}
		if(ID.Equals("Start Floor (-8)")) {
			SetInt(ref GameConstants.MaxFloor);
			// The generated floor limit follows the new start floor: MaxFloor + DefaultFloor - 1.
			GameConstants.MaxGeneratedFloor = GameConstants.MaxFloor + GameConstants.DefaultFloor - 1;
		}
		if(ID.Equals("Deads")) {
			SetInt(ref GameConstants.Achievements.DeadCntr);
		}
		if(ID.Equals("Man kills")) {
			SetInt(ref GameConstants.Achievements.ManCntr);
		}
		if(ID.Equals("Tits kills")) {
			SetInt(ref GameConstants.Achievements.TitsCntr);
		}
		if(ID.Equals("Cat kills")) {
			SetInt(ref GameConstants.Achievements.CatCntr);
		}
		if(ID.Equals("Bricks destroy")) {
			SetInt(ref GameConstants.Achievements.BrickCntr);
		}
		if(ID.Equals("Bottle destroy")) {
			SetInt(ref GameConstants.Achievements.BottleCntr);
		}
		if(ID.Equals("Flower Hater")) {
			SetInt(ref GameConstants.Achievements.WFPotCntr);
		}
		if(ID.Equals("Energy Possibility +")) {
			SetInt(ref GameConstants.Cheats.EnergyPossibility);
		}
		if(ID.Equals("Box Possibility +")) {
			SetInt(ref GameConstants.Cheats.BoxPossibility);
		}
	}
}
