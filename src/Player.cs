/*
 * Keeps the player's gold, lifetime purchased gold, rating preference, score, per-mode progress
 * (level, sub-level, bomb and reveal counts for arcade and random play), a free-gold timestamp and
 * an ad counter, all mirrored in PlayerPrefs. Awake runs one-time migrations guarded by marker
 * strings and then loads every field. The public methods that change gold or progress update the
 * fields, call saveStates to write them all back, and usually call UpdateGoldToListeners so
 * registered GoldListener objects see the new balance. Network requests go through WWW coroutines
 * that poll once a second: the friends request chains into a friend-score request, and the login
 * reply overwrites local state. The flags syncing, syncError and requestingFriendScores report
 * request progress to callers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Analytics;

public class Player : MonoBehaviour 
{
	// Current state variables
	int _playerId = -1;
	/// <summary>
	/// _secret, like _playerId and _facebookUid, is set only from the login reply in WaitForRequest
	/// and is never written by saveStates, so all three start from their defaults on every launch.
	/// </summary>
	string _secret = string.Empty;
	string _facebookUid = string.Empty;
	int _gold = 0;
	int _purchased = 0;
	int _rateMode = 1; // 0: Already rated, don't ask again; 1: Default, ask every time you fail; 2: Ask n times every k hours
	int _score = 0; // Sum of number of words found
	/// <summary>
	/// Holds GoldListener objects added through AddGoldListener; UpdateGoldToListeners passes each
	/// one the current _gold.
	/// </summary>
	ArrayList goldListeners = new ArrayList();
	
	// Last Session state variables
	int _currentArcadeLevel = 1;
	int _currentArcadeSubLevel = 0;
	int _currentArcadeBombCount = 0;
	int _currentArcadeRevealCount = 0;
	
	int _currentRandomLevel = -1; // -1: Not Available
	int _currentRandomSubLevel = 0;
	int _currentRandomBombCount = 0;
	int _currentRandomRevealCount = 0;

	/// <summary>
	/// Unix time in milliseconds; ClaimFreeCoins sets it one minute ahead of the claim, and Awake's
	/// migrations set it one millisecond before the current time.
	/// </summary>
	long _freeGoldRegenCounter = 0;
	
	/// <summary>
	/// Set by SyncPlayerInfos before the login request and cleared once the reply arrives;
	/// syncError is cleared at the same start and set when a reply has the wrong form.
	/// </summary>
	bool syncing = false;
	bool syncError = false;
	
	bool requestingFriendScores = false;
	
	/// <summary>
	/// The "data" array from the Graph API friends reply; null until that reply arrives, and
	/// RequestFriendScores adds a "score" string to each entry.
	/// </summary>
	JSONNode _facebookFriends = null;
	string _facebookName = string.Empty;
	
	/// <summary>
	/// Awake stores "mobile" when the saved value differs and then reloads it, so after Awake this
	/// always reads "mobile".
	/// </summary>
	string _dbMode = "server";
	// Action variables
    string graphApiVersion = "v3.0";

	/// <summary>
	/// The initial 5 is replaced in Awake by the stored value; the ad-counter migration stores 1,
	/// and ClaimFreeCoins raises it by one, never above 3.
	/// </summary>
	int _adsCounter = 5;
	
	/// <summary>
	/// The migration blocks must stay in this order: the first-launch block sets the gold800 marker
	/// that keeps the 400-gold bonus below from also reaching new installs, and every block
	/// finishes before the fields are loaded.
	/// </summary>
	void Awake() 
	{		
        
		
		// A missing or different dbMode marks a first launch under this storage scheme, so every
		// persisted value is reset to its starting default, including 800 starting gold.
		if (PlayerPrefs.GetString("dbMode") != "mobile")
		{
			PlayerPrefs.SetString("dbMode", "mobile");
			PlayerPrefs.SetInt("gold", 800);
			PlayerPrefs.SetInt("purchased", 0);
			PlayerPrefs.SetInt("rateMode", 1);
			PlayerPrefs.SetInt("score", 0);
			PlayerPrefs.SetInt("currentArcadeLevel", 1);
			PlayerPrefs.SetInt("currentArcadeSubLevel", 0);
			PlayerPrefs.SetInt("currentArcadeBombCount", 0);
			PlayerPrefs.SetInt("currentArcadeRevealCount", 0);
			PlayerPrefs.SetInt("currentRandomLevel", -1);
			PlayerPrefs.SetInt("currentRandomSubLevel", 0);
			PlayerPrefs.SetInt("currentRandomBombCount", 0);
			PlayerPrefs.SetInt("currentRandomRevealCount", 0);
			
			DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			long currentTimestamp = (long)(DateTime.UtcNow - epochStart).TotalMilliseconds;
			// Storing one millisecond before now leaves the free-gold timestamp already in the
			// past at first launch.
			PlayerPrefs.SetString("freeGoldRegenCounter", (currentTimestamp - 1).ToString());
			
			// Marking the bonus as received here is what stops a new install from getting the
			// extra 400 gold below.
			PlayerPrefs.SetString("gold800", "received");
			
			PlayerPrefs.Save();
		}
		
		if (PlayerPrefs.GetString("hasAdsCounter") != "has")
		{
			PlayerPrefs.SetString("hasAdsCounter", "has");	// Update this when new PlayerPrefs fields are added
			PlayerPrefs.SetInt("adsCounter", 1); // allow claiming immediately, at first launch
			// update freegoldregen timer anyway
			DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			long currentTimestamp = (long)(DateTime.UtcNow - epochStart).TotalMilliseconds;
			PlayerPrefs.SetString("freeGoldRegenCounter", (currentTimestamp - 1).ToString());
			
			PlayerPrefs.Save();
		}
	
		if (PlayerPrefs.GetString("revealMode") != "selected")
		{
			PlayerPrefs.SetString("revealMode", "selected"); // Update this when reveal letter mode is changed
			// Converts a stored reveal count n into 2^0 + 2^1 + ... + 2^(n-1) = 2^n - 1; for
			// example 3 becomes 1 + 2 + 4 = 7, and 0 stays 0, which is what new installs store.
			int revealedPower = 0;
			_currentArcadeRevealCount = PlayerPrefs.GetInt("currentArcadeRevealCount");
			for(int repeat=0; repeat<_currentArcadeRevealCount; repeat++)
				revealedPower += Mathf.FloorToInt(Mathf.Pow(2, repeat));
			_currentArcadeRevealCount = revealedPower;
			PlayerPrefs.SetInt("currentArcadeRevealCount", _currentArcadeRevealCount);			
						
			revealedPower = 0;
			_currentRandomRevealCount = PlayerPrefs.GetInt("currentRandomRevealCount");
			for(int repeat=0; repeat<_currentRandomRevealCount; repeat++)
				revealedPower += Mathf.FloorToInt(Mathf.Pow(2, repeat));
			_currentRandomRevealCount = revealedPower;
			PlayerPrefs.SetInt("currentRandomRevealCount", _currentRandomRevealCount);
			
			PlayerPrefs.Save();
		}
		
		// Players whose saves predate the gold800 marker get a one-time 400 gold; the marker is
		// saved together with the new balance, so the bonus cannot be granted twice.
		if (PlayerPrefs.GetString("gold800") != "received")
		{
			PlayerPrefs.SetString("gold800", "received");
			_gold = PlayerPrefs.GetInt("gold");
			_gold = _gold + 400;
			PlayerPrefs.SetInt("gold", _gold);
			PlayerPrefs.Save();
		}
		
		_gold = PlayerPrefs.GetInt("gold");
		_purchased = PlayerPrefs.GetInt("purchased");
		_rateMode = PlayerPrefs.GetInt("rateMode");
		_score = PlayerPrefs.GetInt("score");
		
		_currentArcadeLevel = PlayerPrefs.GetInt("currentArcadeLevel");
		_currentArcadeSubLevel = PlayerPrefs.GetInt("currentArcadeSubLevel");
		_currentArcadeBombCount = PlayerPrefs.GetInt("currentArcadeBombCount");
		_currentArcadeRevealCount = PlayerPrefs.GetInt("currentArcadeRevealCount");
		
		_currentRandomLevel = PlayerPrefs.GetInt("currentRandomLevel");
		_currentRandomSubLevel = PlayerPrefs.GetInt("currentRandomSubLevel");
		_currentRandomBombCount = PlayerPrefs.GetInt("currentRandomBombCount");
		_currentRandomRevealCount = PlayerPrefs.GetInt("currentRandomRevealCount");
		
		// long.Parse throws if the stored string is not a number; the first-launch and ad-counter
		// blocks above each write the value before this point.
		_freeGoldRegenCounter = long.Parse(PlayerPrefs.GetString("freeGoldRegenCounter"));
		_adsCounter = PlayerPrefs.GetInt("adsCounter");
		
		
		_dbMode = PlayerPrefs.GetString("dbMode");
		
		UpdateGoldToListeners();
	}
		
	// Use this for initialization
	void Start() 
	{
	}
	
	/// <summary>
	/// Writes every persisted field and flushes with PlayerPrefs.Save, so any change not followed
	/// by this call is lost on restart; the player id, secret, Facebook uid and dbMode are not
	/// written here.
	/// </summary>
	void saveStates()
	{
		PlayerPrefs.SetInt("gold", _gold);
		PlayerPrefs.SetInt("purchased", _purchased);
		PlayerPrefs.SetInt("rateMode", _rateMode);
		PlayerPrefs.SetInt("score", _score);
		
		PlayerPrefs.SetInt("currentArcadeLevel", _currentArcadeLevel);
		PlayerPrefs.SetInt("currentArcadeSubLevel", _currentArcadeSubLevel);
		PlayerPrefs.SetInt("currentArcadeBombCount", _currentArcadeBombCount);
		PlayerPrefs.SetInt("currentArcadeRevealCount", _currentArcadeRevealCount);
		
		PlayerPrefs.SetInt("currentRandomLevel", _currentRandomLevel);
		PlayerPrefs.SetInt("currentRandomSubLevel", _currentRandomSubLevel);
		PlayerPrefs.SetInt("currentRandomBombCount", _currentRandomBombCount);
		PlayerPrefs.SetInt("currentRandomRevealCount", _currentRandomRevealCount);
		
		PlayerPrefs.SetString("freeGoldRegenCounter", _freeGoldRegenCounter.ToString());
		PlayerPrefs.SetInt("adsCounter", _adsCounter);
		
		PlayerPrefs.Save();
	}
	
	// Update is called once per frame
	void Update() 
	{
	}
	
	public bool GotSyncError()
	{
		return syncError;
	}
	
	public bool IsSyncing()
	{
		return syncing;
	}
	
    public int purchased 
	{
		get 
		{
			return _purchased;
		}
	}
	
	public int gold
	{
		get
		{
			return _gold;
		}
	}

	public int rateMode
	{
		get
		{
			return _rateMode;
		}
	}
	
	public long freeGoldRegenCounter
	{
		get
		{
			return _freeGoldRegenCounter;
		}
	}

	public int currentRandomLevel
	{
		get
		{
			return _currentRandomLevel;
		}
	}
	
	public int currentRandomSubLevel
	{
		get
		{
			return _currentRandomSubLevel;
		}
	}
	
	public int currentRandomBombCount
	{
		get
		{
			return _currentRandomBombCount;
		}
	}
	
	public int currentRandomRevealCount
	{
		get
		{
			return _currentRandomRevealCount;
		}
	}
	
	public int currentArcadeLevel
	{
		get
		{
			return _currentArcadeLevel;
		}
	}
	
	public int currentArcadeSubLevel
	{
		get
		{
			return _currentArcadeSubLevel;
		}
	}
	
	public int currentArcadeBombCount
	{
		get
		{
			return _currentArcadeBombCount;
		}
	}
	
	public int currentArcadeRevealCount
	{
		get
		{
			return _currentArcadeRevealCount;
		}
	}
	
	public int playerId
	{
		get
		{
			return _playerId;
		}
	}
	
	public string facebookUid
	{
		get
		{
			return _facebookUid;
		}
	}
	
	public int score
	{
		get
		{
			return _score;
		}
	}

	public string dbMode
	{
		get
		{
			return _dbMode;
		}
	}
		
	public bool IsRequestingFriendScores()
	{
		return requestingFriendScores;
	}
	
	/// <summary>
	/// Returning -1 separates "friends not loaded yet" from a loaded but empty friend list, which
	/// returns 0.
	/// </summary>
	public int GetNumberOfFacebookFriends()
	{
		if(_facebookFriends != null)
			return _facebookFriends.AsArray.Count;
		
		return -1;			
	}
	
	/// <summary>
	/// Requires the friends list to be loaded and friendIndex to be between 0 and the count minus
	/// one.
	/// </summary>
	public string GetFriendUidAtIndex(int friendIndex)
	{
		return _facebookFriends[friendIndex]["id"];
	}
	
	/// <summary>
	/// Reads the "score" string that RequestFriendScores sets to "0" on every entry and the server
	/// reply may replace, and int.Parse throws if that string is not a number.
	/// </summary>
	public int GetFriendScoreAtIndex(int friendIndex)
	{
		return int.Parse(_facebookFriends[friendIndex]["score"].Value);
	}
	
	/// <summary>
	/// The player's own uid maps to the cached name; any other uid is found by a linear scan of the
	/// friends list, and an unknown uid or an unloaded list gives an empty string.
	/// </summary>
	public string GetFacebookName(string fbuid)
	{
		if(fbuid == _facebookUid)
			return _facebookName;
		else
		{
			if(_facebookFriends == null)
				return string.Empty;
		
			int count = _facebookFriends.AsArray.Count;
			for(int index=0; index<count; index++)
			{
				string friendUid = _facebookFriends[index]["id"].Value;
				if(friendUid == fbuid)
				{
					return _facebookFriends[index]["name"].Value;
				}
			}		
			
			// Deleted friends will have to generate
			return string.Empty;			
		}
	}
	
	void RequestFacebookFriends()
	{
		WWW www = new WWW("https://graph.facebook.com/" + graphApiVersion + "/me/friends?access_token=" + GameConfig.TestAccessToken);
		StartCoroutine(WaitForRequestFacebookFriends(www));
	}
	
	/// <summary>
	/// Waits in one-second steps, so the reply can be handled up to a second after the download
	/// completes; a successful parse stores the friends and starts the score request.
	/// </summary>
	IEnumerator WaitForRequestFacebookFriends(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["data"] != null && theNode["data"].Value != null)
		{
			_facebookFriends = theNode["data"];
			RequestFriendScores();
		}								
	}
	
	/// <summary>
	/// Reads _facebookFriends without a null check, so it can only run after the friends reply has
	/// been stored.
	/// </summary>
	public void RequestFriendScores()
	{
		requestingFriendScores = true;
		
		// Builds a JSON-style array of the raw friend ids, for example ids 11 and 22 give
		// "[11,22]", and seeds every friend's score with "0" so friends the server doesn't return
		// still show a score.
		string jsonStr = "[";
		int countFriends = _facebookFriends.AsArray.Count;
		for(int index=0; index<countFriends; index++)
		{
			jsonStr += _facebookFriends[index]["id"].Value;
			_facebookFriends[index]["score"] = "0";
			if(index+1 < countFriends)
			{
				jsonStr += ",";		
			}
		}
		jsonStr += "]";

		WWWForm postData = new WWWForm();
		postData.AddField("gid", GameConfig.GameId);
		postData.AddField("fuids", jsonStr);

		WWW www = new WWW("https://wordgame-server.example/get_friends_scores_wordgame", postData);
		StartCoroutine(WaitForRequestFriendScores(www));
	}
	
	IEnumerator WaitForRequestFriendScores(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		// The flag is cleared before the reply is checked, so a failed or malformed reply still
		// ends the "requesting" state.
		requestingFriendScores = false;
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "gfsswg")
		{
			JSONNode friendScores = theNode["fss"];
			int countFriends = _facebookFriends.AsArray.Count;
			for(int index=0; index<countFriends; index++)
			{			
				string friendUid = _facebookFriends[index]["id"];
				
				// Only friends whose uid appears as a key in the server's score object are
				// updated; the rest keep the seeded "0".
				if(friendScores[friendUid] != null)
				{
					_facebookFriends[index]["score"] = friendScores[friendUid];
				}
			}
		}
	}
	
	void RequestFacebookName()
	{
		WWW www = new WWW("https://graph.facebook.com/" + graphApiVersion + "/me?access_token=" + GameConfig.TestAccessToken);
		StartCoroutine(WaitForRequestFacebookName(www));
	}
	
	/// <summary>
	/// Waits in one-second steps, then caches the "name" field from the Graph API reply; if the
	/// reply has no name, _facebookName stays empty and SyncPlayerInfos will ask again.
	/// </summary>
	IEnumerator WaitForRequestFacebookName(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["name"] != null && theNode["name"].Value != null)
		{
			_facebookName = theNode["name"].Value;
		}
	}
	
	
    /// <summary>
    /// gameMode 1 is arcade and 2 is random; any other value changes nothing but the state is still
    /// saved.
    /// </summary>
    public void SaveSubLevel(int gameMode, int subLevel)
    {
		if(gameMode == 1)
		{
			_currentArcadeSubLevel = subLevel;
		}		
		if(gameMode == 2)
		{
			_currentRandomSubLevel = subLevel;
		}	
		
		saveStates();
    }
	
	IEnumerator WaitForSaveSubLevel(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
	}
	
	public void SaveRateMode(int inrateMode)
	{
		_rateMode = inrateMode;
		
		saveStates();
	}
	
	IEnumerator WaitForSaveRateMode(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
	}
	
	public void ResetArcadeProgress()
	{
		_currentArcadeLevel = 1;
		_currentArcadeSubLevel = 0;
		_currentArcadeBombCount = 0;
		_currentArcadeRevealCount = 0;

		saveStates();
	}
	
	/// <summary>
	/// Polls in one-second steps; a reply of the expected type resets the arcade progress, anything
	/// else sets syncError, and syncing is cleared in both cases.
	/// </summary>
	IEnumerator WaitForResetArcadeProgress(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "rawg")
		{
			_currentArcadeLevel = 1;
			_currentArcadeSubLevel = 0;
			_currentArcadeBombCount = 0;
			_currentArcadeRevealCount = 0;
		}
		else
		{
			syncError = true;
			Debug.Log("SkipLevel failed");
		}
		
		syncing = false;
	}
	
	/// <summary>
	/// Charges 120 gold with no balance check here, so gold drops below zero unless the caller has
	/// confirmed the player holds at least 120.
	/// </summary>
	public void BuySubLevel(int gameMode, int subLevel)
    {
		if(gameMode == 1)
		{
			_currentArcadeSubLevel = subLevel;
		}		
		if(gameMode == 2)
		{
			_currentRandomSubLevel = subLevel;
		}	
		
		_gold -= 120;

		saveStates();
		UpdateGoldToListeners();
    }
	
	IEnumerator WaitForBuySubLevel(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "bslw")
		{
			_gold -= 120;
			UpdateGoldToListeners();
			
			int gameMode = int.Parse(theNode["gm"].Value);
			int subLevel = int.Parse(theNode["csl"].Value);
			
			if(gameMode == 1)
			{
				_currentArcadeSubLevel = subLevel;			
			}
			
			if(gameMode == 2)
			{
				_currentRandomSubLevel = subLevel;
			}
		}
		else
		{
			syncError = true;
			Debug.Log("BuySubLevel failed");
		}
		
		syncing = false;
	}
	
    /// <summary>
    /// Charges a flat 200 gold whatever the arguments, the same amount CanUseBooster requires for
    /// type 3.
    /// </summary>
    public void SkipLevel(int gameMode, int characterCount)
    {		
		_gold -= 200;
		
		saveStates();
		UpdateGoldToListeners();
    }	
	
	IEnumerator WaitForSkipLevel(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "slwg")
		{
			_gold -= 200;
			
			UpdateGoldToListeners();
		}
		else
		{
			syncError = true;
			Debug.Log("SkipLevel failed");
		}
		
		syncing = false;
	}
	
	/// <summary>
	/// Each booster type needs a minimum balance; for example with 100 gold, types 1 and 2 return
	/// true, types 3, 4 and 5 return false, and any unknown type returns false.
	/// </summary>
	public bool CanUseBooster(int boosterType)
    {
		if(boosterType == 1)
			return (_gold >= 60);
		else if(boosterType == 2)
			return (_gold >= 80);
		else if(boosterType == 3)
			return (_gold >= 200);
		else if(boosterType == 4)
			return (_gold >= 120);
		else if(boosterType == 5)
			return (_gold >= 120);
		
		return false;
    }
	
	/// <summary>
	/// Unlike UseBooster, the new reveal count is stored as given rather than incremented, and the
	/// 60-gold charge applies even when gameMode matches neither mode.
	/// </summary>
	public void SaveRevealCount(int newRevealCount, int gameMode)
	{
		if(gameMode == 1)
		{
			_currentArcadeRevealCount = newRevealCount;
		}
		else if(gameMode == 2)
		{
			_currentRandomRevealCount = newRevealCount;
		}	
		
		_gold -= 60;
		
		UpdateGoldToListeners();
		saveStates();
	}
	
	IEnumerator WaitForSaveRevealCount(WWW www, int gameMode)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "srvg")
		{
			int newRevealCount = int.Parse(theNode["nrc"].Value);
			
			if(gameMode == 1)
			{
				_currentArcadeRevealCount = newRevealCount;
			}
			else if(gameMode == 2)
			{
				_currentRandomRevealCount = newRevealCount;
			}	
			
			_gold -= 60;		
			UpdateGoldToListeners();
		}
		else
		{
			syncError = true;
			Debug.Log("SaveRevealCount failed");
		}
		
		syncing = false;
	}
	
	/// <summary>
	/// hintType 1 adds a reveal for 60 gold and hintType 2 adds a bomb for 80 gold, in the mode
	/// chosen by gameMode; other combinations change nothing but still save and notify listeners.
	/// </summary>
	public void UseBooster(int hintType, int gameMode)
	{
		if(gameMode == 1)
		{
			if(hintType == 1)
			{
				_currentArcadeRevealCount++;
				_gold -= 60;
			}
			else if(hintType == 2)
			{
				_currentArcadeBombCount++;
				_gold -= 80;
			}
		}
		else if(gameMode == 2)
		{
			if(hintType == 1)
			{
				_currentRandomRevealCount++;
				_gold -= 60;
			}
			else if(hintType == 2)
			{
				_currentRandomBombCount++;
				_gold -= 80;
			}
		}
		saveStates();
		UpdateGoldToListeners();
	}

	
	IEnumerator WaitForUseBooster(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "uhwg")
		{
			int hintType = int.Parse(theNode["ht"].Value);
			int gameMode = int.Parse(theNode["gm"].Value);
			
			if(gameMode == 1)
			{
				if(hintType == 1)
				{
					_currentArcadeRevealCount++;
					_gold -= 60;
				}
				else if(hintType == 2)
				{
					_currentArcadeBombCount++;
					_gold -= 80;
				}
			}
			else if(gameMode == 2)
			{
				if(hintType == 1)
				{
					_currentRandomRevealCount++;
					_gold -= 60;
				}
				else if(hintType == 2)
				{
					_currentRandomBombCount++;
					_gold -= 80;
				}
			}
			
			UpdateGoldToListeners();
		}
		else
		{
			syncError = true;
			Debug.Log("UseBooster failed");
		}
		
		syncing = false;
	}	
	
    public int startRandomLevel()
    {
		// Picks a level from 1 to min(arcade level, available levels). For example, arcade level 5
		// with 20 available levels gives 1..5.
		int randomNumber = UnityEngine.Random.Range(0, Mathf.Min(_currentArcadeLevel, WebLevel.GetSingleton().getNumberOfAvailableLevels()));
		
		// Random.Range with int arguments excludes its upper bound, so the raw pick runs from 0 to
		// the minimum minus one and adding 1 moves it to the 1-based level range.
		randomNumber += 1;
		
		
		_currentRandomLevel = randomNumber;
		// A new random level starts with no sub-level progress and no boosters used.
		_currentRandomSubLevel = 0;
		_currentRandomBombCount = 0;
		_currentRandomRevealCount = 0;

		saveStates();

		return randomNumber;
    }
	
	IEnumerator WaitForStartRandomLevel(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		
		syncing = false;
				
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "srwg")
		{
			_currentRandomLevel = int.Parse(theNode["ncrl"].Value);
			_currentRandomSubLevel = 0;
			_currentRandomBombCount = 0;
			_currentRandomRevealCount = 0;
		}
		else
		{
			syncError = true;
			Debug.Log("startRandomLevel failed");
		}
	}
    /// <summary>
    /// The analytics event is sent before the counters reset, so it reports the bombs, reveals and
    /// gold for the level just passed.
    /// </summary>
    public void wonArcade()
    {
		if(Analytics.enabled)
		{
			string eventname = "passLevel";
			Dictionary<string, object> eventdata = new Dictionary<string, object>();
			eventdata.Add("passedLevel", _currentArcadeLevel);
			eventdata.Add("usedReveal", _currentArcadeRevealCount);
			eventdata.Add("usedBomb", _currentArcadeBombCount);
			eventdata.Add("remainingGold", _gold);
			eventdata.Add("purchasedGold", _purchased);
			Analytics.CustomEvent(eventname, eventdata);
		}

		_currentArcadeLevel++;
		_currentArcadeSubLevel = 0;
		_currentArcadeBombCount = 0;
		_currentArcadeRevealCount = 0;
		
		
		// Each passed arcade level gives 4 gold and one point of score.
		_gold += 4;
		_score += 1;

		saveStates();
		UpdateGoldToListeners();
    }
	
	IEnumerator WaitForWonArcade(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		syncing = false;      
      
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "wawg")
		{
			int newLevel = int.Parse(theNode["ncal"].Value);
			
			// The reply is applied only when it is exactly one level ahead; for example local
			// level 5 with a reply of 6 advances to 6 and grants the reward, while a reply of 5 or
			// 7 changes nothing.
			if(_currentArcadeLevel + 1 == newLevel)
			{
				_currentArcadeLevel = newLevel;
				_currentArcadeSubLevel = 0;
				_currentArcadeBombCount = 0;
				_currentArcadeRevealCount = 0;
							
				
				_gold += 4;
				_score += 1;
				
				UpdateGoldToListeners();
			}
		}
		else
		{
			syncError = true;
			Debug.Log("wonArcade failed");
		}
	}
		
	/// <summary>
	/// Purchased gold raises both the spendable balance and the lifetime purchased total that
	/// wonArcade reports to analytics.
	/// </summary>
	public void BoughtGold(int boughtGold)
	{
		_gold += boughtGold;
		_purchased += boughtGold;
		
		saveStates();
		UpdateGoldToListeners();
	}
	
	/// <summary>
	/// ArrayList.Add does not check for duplicates, so a listener added twice receives every update
	/// twice.
	/// </summary>
	public void AddGoldListener(GoldListener goldListener)
	{
		goldListeners.Add(goldListener);
	}
	
	public void UpdateGoldToListeners()
	{
        foreach (GoldListener goldListener in goldListeners)
        {
			goldListener.UpdateGold(_gold);
        }
	}
	
	/// <summary>
	/// Grants 60 gold and moves the free-gold timestamp 60000 ms, one minute, past the moment of
	/// the claim.
	/// </summary>
	public void ClaimFreeCoins()
	{
		_gold += 60;
		
		DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		long currentTimestamp = (long)(DateTime.UtcNow - epochStart).TotalMilliseconds;
		_freeGoldRegenCounter = currentTimestamp + 60000L;
		// The counter goes up by one per claim and stops at 3; for example 1 becomes 2, then 3,
		// then stays 3.
		_adsCounter = Mathf.Min(_adsCounter + 1, 3);
		
		saveStates();
	
		UpdateGoldToListeners();
	}
	
	/// <summary>
	/// Polls in one-second steps; a reply of the expected type adds the server's gold amount and
	/// moves the free-gold timestamp 86400000 ms, 24 hours, ahead; any other reply sets syncError.
	/// </summary>
	IEnumerator WaitForClaimFreeCoins(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
		syncing = false;
		
		JSONNode theNode = JSONNode.Parse(www.text);
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "cfgwg")
		{
			int claimFreeGold = int.Parse(theNode["cg"].Value);
			
			_gold += claimFreeGold;
			
			UpdateGoldToListeners();
	
			DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			long currentTimestamp = (long)(DateTime.UtcNow - epochStart).TotalMilliseconds;
			_freeGoldRegenCounter = currentTimestamp + 86400000L;
		}
		else
		{
			syncError = true;
		}			
	}
	
	/// <summary>
	/// The Facebook name and friends are requested only while they are not yet cached, but the
	/// login request is sent on every call and restarts the syncing and syncError flags.
	/// </summary>
	public void SyncPlayerInfos() 
	{
		if(_facebookName == string.Empty)
		{
			RequestFacebookName();
		}
		if(_facebookFriends == null)
		{
			RequestFacebookFriends();
		}
			
		syncing = true;
		syncError = false;
		
		WWWForm postData = new WWWForm();
		// Sends the balance minus 50 when gold is above 400 and 350 otherwise; for example 1000
		// sends 950, while 400 and 300 both send 350.
		postData.AddField("osg", _gold > 400 ? _gold - 50 : 350);
		postData.AddField("gid", GameConfig.GameId);

		WWW www = new WWW("https://wordgame-server.example/login_facebook_wordgame", postData);
		StartCoroutine(WaitForRequest(www));
	}
	
	IEnumerator WaitForRequest(WWW www)
	{
		while(!www.isDone)
		{
			yield return new WaitForSeconds(1);
		}
  		// syncing is cleared before the reply is checked, so callers watching IsSyncing also need
  		// GotSyncError to tell success from failure.
  		syncing = false;
    
		JSONNode theNode = JSONNode.Parse(www.text);
		
		// On success the server values replace gold, progress, rate mode and score, but nothing
		// calls saveStates here, so they reach PlayerPrefs only at the next save; purchased gold,
		// the free-gold timestamp and the ad counter are left as they were.
		if(theNode != null && theNode["mt"] != null && theNode["mt"].Value == "lf")
		{
			_playerId = int.Parse(theNode["id"].Value);
			_facebookUid = theNode["fbUid"].Value;
			_secret = theNode["s"].Value;
			_gold = int.Parse(theNode["g"].Value);
			
			_currentArcadeLevel = int.Parse(theNode["cal"].Value);
			_currentArcadeSubLevel = int.Parse(theNode["casl"].Value);
			_currentArcadeBombCount = int.Parse(theNode["cabc"].Value);
			_currentArcadeRevealCount = int.Parse(theNode["carc"].Value);
			
			_currentRandomLevel = int.Parse(theNode["crl"].Value);
			_currentRandomSubLevel = int.Parse(theNode["crsl"].Value);
			_currentRandomBombCount = int.Parse(theNode["crbc"].Value);
			_currentRandomRevealCount = int.Parse(theNode["crrc"].Value);
			
			_rateMode = int.Parse(theNode["rm"].Value);
			_score = int.Parse(theNode["score"].Value);
			
			UpdateGoldToListeners();
		}
		else
		{
			syncError = true;
			Debug.Log("Log In to server failed");
		}		
	}
}
