/*
 * Keeps the player's challenge list in an encrypted file, picks which challenges are active, and
 * records progress toward them. LoadChallenges builds the state: it merges any newer bundled
 * challenge list into the save file, groups every challenge by Group into
 * GameConstants.Challenges.AllChallenges, and then has GetActiveChallenges restore saved active
 * entries and add more, up to three. Gameplay calls CheckChallenge to add progress.
 * GetNewActiveChallenges replaces finished active slots, and most changes end with SaveChallenges
 * writing AllChallenges back to disk. AllChallenges and ActiveChallenges share challenge objects,
 * so a change through one list is seen in the other.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ChallengeUtils
{
	/// <summary>
	/// On Android the file lives under persistentDataPath; on every other platform the path is
	/// relative, so it resolves against the process working directory.
	/// </summary>
	public static string GetChallengePath ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			return Application.persistentDataPath + "//Challenges.data";
		}
		return "Challenges.data";
	}

	public static void ClearChallenges ()
	{
		// With the file gone, LoadChallenges falls back to the bundled resource, and its
		// GetActiveChallenges call writes a fresh save file.
		File.Delete (GetChallengePath ());
		LoadChallenges ();
	}

	/// <summary>
	/// Checks the complete active ordered challenge.
	/// </summary>
	/// <returns><c>true</c>, if we complete active ordered challenge <c>false</c> otherwise.</returns>
	public static bool CheckCompleteActiveOrderedChallenge ()
	{
		// The result is true when any matching Buy challenge is found, even one that was already
		// completed, and every match is marked Completed. Nothing is saved here.
		bool result = false;
		for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++) {
			if (GameConstants.Challenges.ActiveChallenges [i].Action == JsonClasses.Challenge.ACTION.Buy) {
				if ((GameConstants.Challenges.ActiveChallenges [i].ItemID.Equals ("Ninja") && GameConstants.isNinjaOrdered)
				    || (GameConstants.Challenges.ActiveChallenges [i].ItemID.Equals ("Builder") && GameConstants.isBuilderOrdered)
				    || (GameConstants.Challenges.ActiveChallenges [i].ItemID.Equals ("com.quaravel.fentavo.lernenergyskill") && GameConstants.isEnergyEnabled)) {
					GameConstants.Challenges.ActiveChallenges [i].Completed = true;
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Checks the challenge.
	/// </summary>
	/// <param name="Action">Action.</param>
	/// <param name="ID">I.</param>
	/// <param name="increment">Increment.</param>
	/// <param name="isIncrement">If set to <c>true</c> is increment.</param>
	public static void CheckChallenge (JsonClasses.Challenge.ACTION Action, string ID, int increment, bool isIncrement = true)
	{
		// Progress is ignored until the tutorial is complete, so challenge actions during the
		// tutorial count for nothing.
		if (!GameConstants.Tutorial.isComplete) {
			return;
		}
		for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++) {
			if (Action == GameConstants.Challenges.ActiveChallenges [i].Action) {
				if (GameConstants.Challenges.ActiveChallenges [i].ItemID.Equals (ID)) {
					if (!GameConstants.Challenges.ActiveChallenges [i].Completed) {
						// The increment mode adds to the running count, for example Collected 2
						// plus increment 1 gives 3. The other mode overwrites the count with an
						// absolute value, such as a best score.
						if (isIncrement) {
							GameConstants.Challenges.ActiveChallenges [i].Collected += increment;
						} else {
							GameConstants.Challenges.ActiveChallenges [i].Collected = increment;
						}
						// Once Collected reaches Quantity the challenge is marked Completed and
						// later calls skip it. This method does not save, so callers must persist
						// the change.
						if (GameConstants.Challenges.ActiveChallenges [i].Collected >= GameConstants.Challenges.ActiveChallenges [i].Quantity) {
							GameConstants.Challenges.ActiveChallenges [i].Completed = true;
							if (GameUI.Instance != null) {
								// The localized challenge text is used as a format string with
								// Quantity as its argument. Any exception from the popup is
								// swallowed, so a display failure cannot stop the progress update.
								try {
									GameUI.Instance.ShowBoxItem (string.Format (LocalizationManager.GetLocalizedValue (GameConstants.Challenges.ActiveChallenges [i].Text), GameConstants.Challenges.ActiveChallenges [i].Quantity) + LocalizationManager.GetLocalizedValue ("Completed"));
								} catch {
								}
							} else if (Shop.Instance != null) {
								try {
									Shop.Instance.ShowPopupText (string.Format (LocalizationManager.GetLocalizedValue (GameConstants.Challenges.ActiveChallenges [i].Text), GameConstants.Challenges.ActiveChallenges [i].Quantity) + LocalizationManager.GetLocalizedValue ("Completed"));
								} catch {
								}
							}
						}
					}
				}
			}
		}
	}

	public static void SaveChallenges ()
	{
		// Counting first lets the serialized array be sized exactly to the total number of
		// challenges across all groups.
		int challengesCount = 0;
		foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
			challengesCount += challenge.Value.Count;
		}
		JsonClasses.Challenges srlzChallenges = new JsonClasses.Challenges ();
		srlzChallenges.Version = NewChallengeVersion;
		srlzChallenges.challengeList = new JsonClasses.Challenge[challengesCount];
		int ind = 0;
		foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
			for (int i = 0; i < challenge.Value.Count; i++) {
				srlzChallenges.challengeList [ind] = challenge.Value [i];
				// When an active challenge has the same ID, that object is written in place of the
				// grouped entry, so its current progress and flags are what get saved.
				for (int j = 0; j < GameConstants.Challenges.ActiveChallenges.Count; j++) {
					if (srlzChallenges.challengeList [ind].ID == GameConstants.Challenges.ActiveChallenges [j].ID) {
						srlzChallenges.challengeList [ind] = GameConstants.Challenges.ActiveChallenges [j];
					}
				}
				ind++;
			}
		}
		string json = JsonUtility.ToJson (srlzChallenges);
		string filePath = GetChallengePath ();
		// The JSON is passed through SPlayerPrefs.encrypt before writing. Readers must decrypt it,
		// and UpdateChallengeFile falls back to plain text when decryption fails.
		File.WriteAllText (filePath, SPlayerPrefs.encrypt (json));
	}

	private static int SortByGroup (JsonClasses.Challenge c1, JsonClasses.Challenge c2)
	{
		return c1.Group.CompareTo (c2.Group);
	}

	private static int SortByScore (JsonClasses.Challenge c1, JsonClasses.Challenge c2)
	{
		return c1.Score.CompareTo (c2.Score);
	}

	/// <summary>
	/// Written into the save file's Version by SaveChallenges. It changes only when
	/// UpdateChallengeFile adopts a newer bundled version.
	/// </summary>
	private static int NewChallengeVersion = 0;

	private static void UpdateChallengeFile (string filePath)
	{  
		string dataAsJson = File.ReadAllText (filePath);
		// If decryption throws or yields JSON that parses to null, the raw file text is read again
		// and parsed as plain JSON.
		try {
			dataAsJson = SPlayerPrefs.decrypt (dataAsJson);
			JsonClasses.Challenges updatedData = JsonUtility.FromJson<JsonClasses.Challenges> (dataAsJson);
			if (updatedData == null) {
				dataAsJson = File.ReadAllText (filePath);
			}
		} catch {
			dataAsJson = File.ReadAllText (filePath);
		}
		// update challenges from challenges.json inside the app (resources forder)
		TextAsset challengesResource = Resources.Load<TextAsset> ("JsonData/Challenges");
		JsonClasses.Challenges workingChallenges = JsonUtility.FromJson<JsonClasses.Challenges> (dataAsJson);
		JsonClasses.Challenges staticBuildChallenges = JsonUtility.FromJson<JsonClasses.Challenges> (challengesResource.text);
		// Saved progress is merged into the bundled list only when the bundled Version is strictly
		// higher. With equal or lower versions the file is left untouched.
		if (staticBuildChallenges.Version > workingChallenges.Version) {
			NewChallengeVersion = staticBuildChallenges.Version;
			// Have to update static challenges with variables from saved challenges
			for (int i = 0; i < staticBuildChallenges.challengeList.Length; i++) {
				for (int j = 0; j < workingChallenges.challengeList.Length; j++) {
					// Matching is by ID. Bundled challenges with no saved match keep their bundled
					// values, and saved challenges missing from the bundled list are dropped.
					if (staticBuildChallenges.challengeList [i].ID == workingChallenges.challengeList [j].ID) {
						staticBuildChallenges.challengeList [i].Active = workingChallenges.challengeList [j].Active;
						staticBuildChallenges.challengeList [i].Completed = workingChallenges.challengeList [j].Completed;
						staticBuildChallenges.challengeList [i].Collected = workingChallenges.challengeList [j].Collected;
					}
				}
			}
			File.Delete (filePath);
			dataAsJson = JsonUtility.ToJson (staticBuildChallenges);
			File.WriteAllText (filePath, SPlayerPrefs.encrypt (dataAsJson));
		}
	}

	public static void LoadChallenges ()
	{
		string filePath = GetChallengePath ();
		JsonClasses.Challenges srlzChallenges;
		if (File.Exists (filePath)) {
			// This runs before the read below, so the data that gets loaded already includes any
			// bundled upgrade.
			UpdateChallengeFile (filePath);
			string dataAsJson = SPlayerPrefs.decrypt (File.ReadAllText (filePath));
			srlzChallenges = JsonUtility.FromJson<JsonClasses.Challenges> (dataAsJson);
		} else {
			TextAsset challengesResource = Resources.Load<TextAsset> ("JsonData/Challenges");
			srlzChallenges = JsonUtility.FromJson<JsonClasses.Challenges> (challengesResource.text);
		}
		if (srlzChallenges == null) {
			Utils.LOG_ERROR ("Challenges data is empty");
		}
		List<JsonClasses.Challenge> unsortedChallenges = new List<JsonClasses.Challenge> ();
		for (int i = 0; i < srlzChallenges.challengeList.Length; i++) {
			unsortedChallenges.Add (srlzChallenges.challengeList [i]);
		}
		// Sorting by Group first means the group buckets are created in ascending group order.
		// Each bucket is then sorted by Score, so lower-score challenges come first within a
		// group.
		unsortedChallenges.Sort (SortByGroup);
		GameConstants.Challenges.AllChallenges.Clear ();
		for (int i = 0; i < unsortedChallenges.Count; i++) {
			if (!GameConstants.Challenges.AllChallenges.ContainsKey (unsortedChallenges [i].Group)) {
				GameConstants.Challenges.AllChallenges.Add (unsortedChallenges [i].Group, new List<JsonClasses.Challenge> ());
			}
			GameConstants.Challenges.AllChallenges [unsortedChallenges [i].Group].Add (unsortedChallenges [i]);
		}
		foreach (KeyValuePair<int, List<JsonClasses.Challenge>> challge in GameConstants.Challenges.AllChallenges) {
			challge.Value.Sort (SortByScore);
		}
		// The active list is emptied so that GetActiveChallenges rebuilds it from the Active flags
		// in the loaded data.
		GameConstants.Challenges.ActiveChallenges.Clear ();
		GetActiveChallenges ();
	}

	public static bool IsChallengeAllowed (JsonClasses.Challenge Challenge)
	{
		bool result = true;
		// The checks below only ever clear the result, so a challenge must pass every one of them
		// to be allowed.
		if (Challenge.Active || Challenge.Completed) {
			result = false;
		}
		if (Challenge.Action == JsonClasses.Challenge.ACTION.Buy) {
			if ((Challenge.ItemID.Equals ("Katana") && !GameConstants.isKatanaEnabled)
			    || (Challenge.ItemID.Equals ("Helmet") && !GameConstants.isHelmetEnabled)
			    || (Challenge.ItemID.Equals ("Energy") && !GameConstants.isEnergyEnabled)
			    || (Challenge.ItemID.Equals ("Ninja") && !GameConstants.isNinjaOrdered)
			    || (Challenge.ItemID.Equals ("Builder") && !GameConstants.isBuilderOrdered)) {
				result = false;
			}
		}
		if (Challenge.Action == JsonClasses.Challenge.ACTION.Play) {
			if ((Challenge.ItemID.Equals ("Katana") && !GameConstants.isKatanaEnabled)
				|| (Challenge.ItemID.Equals ("Helmet") && !GameConstants.isHelmetEnabled)
			
			) {
				result = false;
			}
		}
		if (Challenge.Action == JsonClasses.Challenge.ACTION.Cut) {
			// Cut targets tied to the katana, or to the helmet, stay allowed without the item when
			// the player type has unlimited use of it.
			if ((Challenge.ItemID.Equals ("Cat") && !GameConstants.isKatanaEnabled && GameConstants.Player.PlayerType != JsonClasses.PlayerParams.PLAYER_TYPE.UnlimitedKatana)
				|| (Challenge.ItemID.Equals ("Man") && !GameConstants.isKatanaEnabled && GameConstants.Player.PlayerType != JsonClasses.PlayerParams.PLAYER_TYPE.UnlimitedKatana)
				|| (Challenge.ItemID.Equals ("Tits") && !GameConstants.isKatanaEnabled && GameConstants.Player.PlayerType != JsonClasses.PlayerParams.PLAYER_TYPE.UnlimitedKatana)
				|| (Challenge.ItemID.Equals ("Bottle") && !GameConstants.isHelmetEnabled && GameConstants.Player.PlayerType != JsonClasses.PlayerParams.PLAYER_TYPE.UnlimitedHelmet)
				|| (Challenge.ItemID.Equals ("Brick") && !GameConstants.isHelmetEnabled && GameConstants.Player.PlayerType != JsonClasses.PlayerParams.PLAYER_TYPE.UnlimitedHelmet)
				|| (Challenge.ItemID.Equals ("WFPot") && !GameConstants.isHelmetEnabled && GameConstants.Player.PlayerType != JsonClasses.PlayerParams.PLAYER_TYPE.UnlimitedHelmet)
			
			) {
				result = false;
			}
		}
		for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++) {
			// Refusing any challenge whose Group matches an active one means this selection path
			// never picks two active challenges from the same group.
			if (GameConstants.Challenges.ActiveChallenges [i].Group == Challenge.Group) {
				result = false;
			}
		}
		return result;
	}

	public static void GetSavedActiveChallenges ()
	{
		foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
			for (int i = 0; i < challenge.Value.Count; i++) {
				if (challenge.Value [i].Active) {
					GameConstants.Challenges.ActiveChallenges.Add (challenge.Value [i]);
				}
			}
		}
	}

	public static void GetActiveChallenges (int finishIndex = -1)
	{
		// Saved actives are restored only when the list is empty, which avoids adding the same
		// entries twice.
		if (GameConstants.Challenges.ActiveChallenges.Count == 0) {
			GetSavedActiveChallenges ();
		}
		// A non-negative finishIndex forces a pick even when three challenges are already active,
		// because that slot is being replaced.
		if (GameConstants.Challenges.ActiveChallenges.Count < 3 || finishIndex != -1) {
			List<int> scoreArray = GetScoreArray ();
			// Score tiers are tried from lowest to highest, so challenges with lower scores are
			// picked before higher ones.
			for (int ii = 0; ii < scoreArray.Count && scoreArray [ii] <= scoreArray [scoreArray.Count - 1]; ii++) {
				List<JsonClasses.Challenge> allowedChallenges = new List<JsonClasses.Challenge> ();
				foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
					for (int i = 0; i < challenge.Value.Count; i++) {
						if (challenge.Value [i].Score == scoreArray [ii]) {
							if (IsChallengeAllowed (challenge.Value [i])) {
								allowedChallenges.Add (challenge.Value [i]);
							}
						}
					}
				}
				while (allowedChallenges.Count > 0 && (finishIndex != -1 || GameConstants.Challenges.ActiveChallenges.Count < 3)) {
					int random = Utils.RandomRange (0, allowedChallenges.Count);
					allowedChallenges [random].Active = true;
					// Only the first pick replaces the finished slot. finishIndex is then reset,
					// and later picks are appended only while fewer than three are active.
					if (finishIndex != -1) {
						GameConstants.Challenges.ActiveChallenges [finishIndex] = allowedChallenges [random];
					} else {
						GameConstants.Challenges.ActiveChallenges.Add (allowedChallenges [random]);
					}
					finishIndex = -1;
					allowedChallenges.Remove (allowedChallenges [random]); 
				}
				// Stops once three are active and candidates remain. Otherwise the loop moves on
				// to the next score tier.
				if (allowedChallenges.Count > 0 && GameConstants.Challenges.ActiveChallenges.Count >= 3) {
					SaveChallenges ();
					return;
				}
			}
		}
		SaveChallenges ();
	}

	public static List<int> GetScoreArray ()
	{
		List<int> scoreList = new List<int> ();
		foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
			for (int i = 0; i < challenge.Value.Count; i++) {
				if (!challenge.Value [i].Completed && !challenge.Value [i].Active) {
					if (challenge.Value [i].Score > 0) {
						// Find returns 0 when no element matches. Only scores above 0 are
						// collected, so a 0 result means the score is not in the list yet, which
						// keeps each score once.
						if (scoreList.Find (p => p == challenge.Value [i].Score) == 0) {
							scoreList.Add (challenge.Value [i].Score);
						}
					}
				}
			}
		}
		scoreList.Sort ();
		return scoreList;
	}

	public static void GetNewActiveChallenges ()
	{
		foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
			for (int i = 0; i < challenge.Value.Count; i++) {
				for (int j = 0; j < GameConstants.Challenges.ActiveChallenges.Count; j++) {
					if (challenge.Value [i].ID == GameConstants.Challenges.ActiveChallenges [j].ID) {
						// A completed active challenge is stored back in its group as inactive,
						// and its slot j in ActiveChallenges is refilled through
						// GetActiveChallenges.
						if (GameConstants.Challenges.ActiveChallenges [j].Completed) {
							challenge.Value [i] = GameConstants.Challenges.ActiveChallenges [j];
							challenge.Value [i].Active = false;
							GetActiveChallenges (j);
						}
					}
				}
			}
		}
	}

	public static void SaveLastPlayerLevelAndCompleted ()
	{
		SPlayerPrefs.SetInt ("Challenges.lastLevel", GameConstants.Challenges.lastLevel);
		SPlayerPrefs.SetInt ("Challenges.lastCompleted", GameConstants.Challenges.lastCompleted);
		SPlayerPrefs.Save ();
	}

	public static void CleanInGameChallengesData ()
	{
		for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++) {
			// An in-game challenge left unfinished loses its progress. A finished one is capped at
			// Quantity, for example Collected 7 with Quantity 5 becomes 5.
			if (GameConstants.Challenges.ActiveChallenges [i].Time == JsonClasses.Challenge.TIME.Ingame) {
				if (GameConstants.Challenges.ActiveChallenges [i].Collected < GameConstants.Challenges.ActiveChallenges [i].Quantity) {
					GameConstants.Challenges.ActiveChallenges [i].Collected = 0;	
				} else {
					GameConstants.Challenges.ActiveChallenges [i].Collected = GameConstants.Challenges.ActiveChallenges [i].Quantity;
				}
			}
			// A once-per-session challenge keeps partial progress and is only capped at Quantity.
			if (GameConstants.Challenges.ActiveChallenges [i].Time == JsonClasses.Challenge.TIME.Oncesession) {
				if (GameConstants.Challenges.ActiveChallenges [i].Collected > GameConstants.Challenges.ActiveChallenges [i].Quantity) {
					GameConstants.Challenges.ActiveChallenges [i].Collected = GameConstants.Challenges.ActiveChallenges [i].Quantity;
				}
			}
		}
		SaveChallenges ();
	}

	public static void GetPlayerLevel (out int newLewel, out int complete)
	{
		int totalCompleted = 0;
		int countOfLevels = 0;
		foreach (KeyValuePair<int,List<JsonClasses.Challenge>> challenge in GameConstants.Challenges.AllChallenges) {
			for (int i = 0; i < challenge.Value.Count; i++) {
				if (challenge.Value [i].Completed) {
					totalCompleted += challenge.Value [i].Score;
				}
			}
		}
		// Each level costs 1000 more than the one before: 3000, then 4000, then 5000. For example,
		// 8000 completed points use 3000 and then 4000, which gives level 3 with 1000 points left
		// over.
		int levelScore = 3;
		int stepScore = 0;
		while (totalCompleted >= (levelScore + stepScore) * 1000) {
			countOfLevels++;
			totalCompleted -= (levelScore + stepScore++) * 1000;
		}
		// Levels are numbered from 1. complete holds the points gained toward the next level, not
		// a total.
		newLewel = countOfLevels + 1;
		complete = totalCompleted;
	}

}
