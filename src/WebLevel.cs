using UnityEngine;
using SimpleJSON;

/// <summary>
/// Holds the level list: the bundled Resources/levels file at first, replaced by a downloaded one
/// when it arrives. Levels are 1-based and each has rows 0..2.
/// </summary>
public class WebLevel {

	private static WebLevel singleton;

	private JSONArray levels;

	public static WebLevel GetSingleton() {
		if (singleton == null) {
			singleton = new WebLevel();
		}
		return singleton;
	}

	private WebLevel() {
		LoadResourceFromJsonString(Resources.Load<TextAsset>("levels").text);
	}

	/// <summary>
	/// A reply that is not JSON or has no "levels" array leaves the current levels as they are.
	/// </summary>
	public void LoadResourceFromJsonString(string injsonString) {
		JSONNode theNode = JSONNode.Parse(injsonString);
		if (theNode == null || theNode["levels"] == null) {
			return;
		}
		JSONArray newLevels = theNode["levels"].AsArray;
		if (newLevels == null || newLevels.Count == 0) {
			return;
		}
		levels = newLevels;
	}

	public int getNumberOfAvailableLevels() {
		return levels.Count;
	}

	private JSONNode getRow(int inlevel, int inindex) {
		return levels[inlevel - 1]["rows"][inindex];
	}

	public string getClueOfLevelAtIndex(int inlevel, int inindex) {
		return getRow(inlevel, inindex)["clue"].Value;
	}

	public string getAnswerOfLevelAtIndex(int inlevel, int inindex) {
		return getRow(inlevel, inindex)["answer"].Value;
	}

	// 1: clue left of the slots, 2: clue right of the slots
	public int getClueSideOfLevelAtIndex(int inlevel, int inindex) {
		return int.Parse(getRow(inlevel, inindex)["side"].Value);
	}

	// The whole phrase, such as "HOT DOG"
	public string getFullAnswerOfLevelAtIndex(int inlevel, int inindex) {
		return getRow(inlevel, inindex)["full"].Value;
	}

	// The letters of the level's tiles
	public string getAvailableCharactersOfLevel(int inlevel) {
		return levels[inlevel - 1]["characters"].Value;
	}
}
