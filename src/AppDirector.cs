/*
 * Runs the app's screens, dialogs, sounds and startup loading from one MonoBehaviour. Start builds
 * the shared UI from prefabs as children of this object, shows the loading screen and starts the
 * remote requests. Coroutines poll each request once per second, and a counter of pending
 * requests, also checked in Update, decides when loading ends and the main menu appears. Each
 * scene switch deactivates the scene held in currentScene, and most Open methods replace any
 * dialog in currentDialog. UpdateSize recomputes the shared GlobalState scale ratios and lays
 * everything out again, and Update runs it one frame after the screen size changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;

public class AppDirector : MonoBehaviour
{
	public GameObject gamePlayScene;

	public AudioClip pullBackSound;
	public AudioClip placeSound;
	public AudioClip victorySound;
	public AudioClip correctSound;
	public AudioClip dialogInSound;
	public AudioClip dialogOutSound;

	/// <summary>
	/// Store identifiers to pick from. An id listed several times is proportionally more likely to
	/// be chosen by GoToOurGameRandomly.
	/// </summary>
	private List<string> ourGameIds = new List<string>();

	private GameObject topBar;
	private GameObject loadingScene;
	private GameObject mainMenuScene;
	private GameObject rankingScene;
	private GameObject dialogCover;

	/// <summary>
	/// The scene last entered through a GoTo method, or null before the first switch. Key and
	/// Escape handling compare it against gamePlayScene.
	/// </summary>
	private GameObject currentScene;
	/// <summary>
	/// The single open dialog, or null. It is parented under this object so it draws above the
	/// cover.
	/// </summary>
	private GameObject currentDialog;

	/// <summary>
	/// Stays empty until the server reports a level file version, and Start only requests one while
	/// it is empty.
	/// </summary>
	string levelFileVersion = string.Empty;
	private AudioSource source;
	/// <summary>
	/// Startup requests still outstanding. GetFileVersion raises it, and it is lowered once that
	/// chain ends, whether it succeeded or not.
	/// </summary>
	private int mobileLoadingCount;
	/// <summary>
	/// Makes FinishMobileLoading act only once, whether a coroutine or Update triggers it.
	/// </summary>
	private bool finishedMobileLoading;
	/// <summary>
	/// Set when a size change is seen, so the new layout is applied at the start of the next frame.
	/// </summary>
	private bool needUpdateSize;

	/// <summary>
	/// Starts at -1 so the first Update always sees a change and schedules one layout pass.
	/// </summary>
	private float currentWidth = -1.0f;
	private float currentHeight = -1.0f;

	public void GoToOurGameRandomly()
	{
		// Weighted pick: in the default list of 11 entries the first id appears 4 times, so it is
		// chosen with probability 4/11.
		int ourGameIndex = UnityEngine.Random.Range(0, ourGameIds.Count);
		string appId = ourGameIds[ourGameIndex];

		if (appId.Contains("amazon")) {
			Application.OpenURL("amzn://apps/android?p=" + appId);
		} else {
			Application.OpenURL("market://details?id=" + appId);
		}

		// Analytics
		if (Analytics.enabled) {
			string eventName = "goToOurGame";

			Dictionary<string, object> eventData = new Dictionary<string, object>();

			eventData.Add("currentLevel", FindObjectOfType<Player>().currentArcadeLevel);
			eventData.Add("currentReveal", FindObjectOfType<Player>().currentArcadeRevealCount);
			eventData.Add("currentBomb", FindObjectOfType<Player>().currentArcadeBombCount);
			eventData.Add("remainingGold", FindObjectOfType<Player>().gold);
			eventData.Add("purchasedGold", FindObjectOfType<Player>().purchased);
			eventData.Add("destinationGame", appId);

			Analytics.CustomEvent(eventName, eventData);
		}
	}

	void Awake()
	{
		// Orientation is fixed once from the first screen shape. Later rotations keep the same
		// reference size, and only the ratios computed in UpdateSize change.
		if (!GlobalState.CheckedAspectRatio) {
			 GlobalState.IsVertical = Screen.height > Screen.width;
			 if (GlobalState.IsVertical) {
			 	// Reference design size. UpdateSize divides the real screen by it, so a 1080x1920
			 	// portrait screen gives both ratios of about 0.87.
			 	GlobalState.OriginalWidth = 1242.0f;
			 	GlobalState.OriginalHeight = 2208.0f;
			 } else {
			 	GlobalState.OriginalWidth = 2208.0f;
			 	GlobalState.OriginalHeight = 1242.0f;
			 }
			 GlobalState.CheckedAspectRatio = true;
		}
	}

	void Start()
	{
		if (Analytics.enabled) {
			Debug.Log("Have fun");
		}

		AdsHelper.GetSingleton();

		// get randomPreventCache
		if (GlobalState.randomPreventCache < 0) {
			// Drawn only while the value is still negative, so it stays the same for later
			// instances.
			GlobalState.randomPreventCache = Mathf.FloorToInt (UnityEngine.Random.value * int.MaxValue);
		}

		source = GetComponent<AudioSource>();

		// Handle muting sound
		if (PlayerPrefs.GetInt("mute") == 1)
		{
			AudioListener.volume = 0;
		}

		// Sibling order sets draw order. The main menu goes first and is drawn beneath. The top
		// bar, loading screen, dialog cover and ranking scene are each appended last, so later
		// ones draw above earlier ones.
		mainMenuScene = Instantiate(Resources.Load("Prefabs/MainMenuScene")) as GameObject;
		mainMenuScene.transform.SetParent(this.gameObject.transform, false);		
		mainMenuScene.transform.SetAsFirstSibling();
		mainMenuScene.SetActive(false);

		// The gameplay scene comes from the Inspector rather than from Resources, and it starts
		// hidden like the others.
		gamePlayScene.SetActive(false);

		topBar = Instantiate(Resources.Load("Prefabs/TopBar")) as GameObject;
		topBar.transform.SetParent(this.gameObject.transform, false);
		topBar.transform.SetAsLastSibling();

		loadingScene = Instantiate(Resources.Load("Prefabs/LoadingScene")) as GameObject;
		loadingScene.transform.SetParent(this.gameObject.transform, false);
		loadingScene.transform.SetAsLastSibling();
		loadingScene.SetActive(false);

		dialogCover = Instantiate(Resources.Load("Prefabs/DialogCover")) as GameObject;
		dialogCover.transform.SetParent(this.gameObject.transform, false);
		dialogCover.transform.SetAsLastSibling();
		dialogCover.SetActive(false);

		rankingScene = Instantiate(Resources.Load("Prefabs/RankingScene")) as GameObject;
		rankingScene.transform.SetParent(this.gameObject.transform, false);
		rankingScene.transform.SetAsLastSibling();
		rankingScene.SetActive(false);

		// Loading stays visible until FinishMobileLoading hides it.
		ShowLoadingScene("Loading...");
		
		//// save ourGameIds locally
		if (ourGameIds.Count == 0)
		{	
			if (Application.identifier.Contains("amazon")) {
				ourGameIds.Add("com.eldevik.amazon.justtwopics");
				ourGameIds.Add("com.eldevik.amazon.justtwopics");
				ourGameIds.Add("com.eldevik.amazon.justtwopics");
				ourGameIds.Add("com.eldevik.amazon.justtwopics");
				ourGameIds.Add("com.eldevik.amazon.justriddles");
				ourGameIds.Add("com.eldevik.amazon.justriddles");
				ourGameIds.Add("com.eldevik.amazon.justonepic");
				ourGameIds.Add("com.eldevik.amazon.justonepic");
				ourGameIds.Add("com.eldevik.amazon.twoletters");
				ourGameIds.Add("com.eldevik.amazon.twoletters");
				ourGameIds.Add("com.eldevik.amazon.fourlinesoneword");
			} else {
				ourGameIds.Add("com.eldevik.justtwopics");
				ourGameIds.Add("com.eldevik.justtwopics");
				ourGameIds.Add("com.eldevik.justtwopics");
				ourGameIds.Add("com.eldevik.justtwopics");
				ourGameIds.Add("com.eldevik.justriddles");
				ourGameIds.Add("com.eldevik.justriddles");
				ourGameIds.Add("com.eldevik.justonepic");
				ourGameIds.Add("com.eldevik.justonepic");
				ourGameIds.Add("com.eldevik.twoletters");
				ourGameIds.Add("com.eldevik.twoletters");
				ourGameIds.Add("com.eldevik.fourlinesoneword");
			}
			GetOurGames();
		}

		// mobileLoadingCount stays 0 when this is skipped. Update then calls FinishMobileLoading on
		// the first frame.
		if (GameConfig.NeedOnlineLevelFile && levelFileVersion == string.Empty) {
			GetFileVersion();
		}

		Input.multiTouchEnabled = false;

	}

	public void ShowLoadingScene(string textString)
	{
		loadingScene.SetActive(true);
		loadingScene.GetComponent<LoadingScene>().ShowTextString(textString);
		// Layout runs each time loading is shown, so the screen fits the current size.
		UpdateSize();
	}

	public void HideLoadingScene()
	{
		loadingScene.SetActive(false);
	}
		
	private void InitCallback()
	{
	}

	public void LogInFacebook()
	{
		ShowLoadingScene("Connecting...");
		Player player = FindObjectOfType<Player>();
		player.SyncPlayerInfos();
		// Loading stays up while the player syncs. On success the main menu opens without its
		// entry animation. On failure loading stays up and shows a login button.
		StartCoroutine(WaitForPlayerInfos(player));
	}

	public void InviteFacebookFriends()
	{
		Application.OpenURL("https://www.facebook.com/" + GameConfig.FanPageId + "/");
	}

	IEnumerator WaitForPlayerInfos(Player player) {
		while (player.IsSyncing()) {
			yield return new WaitForSeconds(1);
		}
		if (player.GotSyncError()) {
			loadingScene.GetComponent<LoadingScene>().ShowLoginButton();
		} else {
			HideLoadingScene();
			GoToMainMenuScene(false);
		}
	}

	void GetOurGames()
	{
		WWW www = new WWW(GameConfig.OurGamesInfoUrl);
		StartCoroutine(WaitForGetOurGames(www));
	}

	IEnumerator WaitForGetOurGames(WWW www)
	{
		while (!www.isDone) {
			yield return new WaitForSeconds(1);
		}
		JSONNode theNode = SimpleJSON.JSONNode.Parse (www.text);
		// Only a reply whose "mt" field is "gog" replaces the list. Any other reply keeps the
		// current list.
		if (theNode != null && theNode["mt"] != null && theNode["mt"].Value == "gog") {
			var ogs = theNode ["ogs"].AsArray;
			ourGameIds.Clear ();
			foreach (JSONNode og in ogs) {
				// Each entry is added w times: w = 3 adds three copies, and a w of 0 or less adds
				// none.
				int weight = int.Parse (og ["w"].Value);
				string appId = string.Empty;
				if (Application.identifier.Contains ("amazon")) {
					appId = og ["id_amz"].Value;
				} else {
					appId = og ["id_ggp"].Value;
				}

				// The running app itself is never offered.
				if (appId == Application.identifier) {
					continue;
				}

				for (; weight > 0; weight--) {
					ourGameIds.Add (appId);
				}
			}
		}

	}

	void GetFileVersion()
	{
		// Counted before the request starts, so the check in Update cannot end loading while the
		// request is in flight.
		mobileLoadingCount++;

		WWWForm form = new WWWForm();
		form.AddField("gid", GameConfig.GameId);

		WWW www = new WWW(GameConfig.LevelFileInfoUrl, form);
		StartCoroutine(WaitForGetFileVersion(www));
	}

	IEnumerator WaitForGetFileVersion(WWW www)
	{
		while (!www.isDone) {
			yield return new WaitForSeconds(1);
		}
		JSONNode theNode = SimpleJSON.JSONNode.Parse (www.text);
		// On an "flv" reply the counter stays raised until WaitForLevelFile finishes. Any other
		// reply releases it here.
		if (theNode != null && theNode["mt"] != null && theNode["mt"].Value == "flv") {
			levelFileVersion = theNode["ver"].Value;

			// The version string becomes part of the file name, so each version is a separate
			// download.
			WWW levelFileWWW = new WWW("https://levels-cdn.example/g" + GameConfig.GameId + "/levels/levels-" + levelFileVersion + ".json");
			StartCoroutine(WaitForLevelFile(levelFileWWW));
		} else {
			mobileLoadingCount--;
			if (mobileLoadingCount <= 0) {
				FinishMobileLoading();
			}
		}
	}

	private void FinishMobileLoading() {
		if (!finishedMobileLoading) {
			finishedMobileLoading = true;
			HideLoadingScene();
			// Passing false skips the menu entry animation and sends the enterGame analytics
			// event.
			GoToMainMenuScene(false);
			FindObjectOfType<Player>().UpdateGoldToListeners();
		}
	}

	IEnumerator WaitForLevelFile(WWW www)
	{
		while (!www.isDone) {
			yield return new WaitForSeconds(1);
		}
		WebLevel level = WebLevel.GetSingleton();
		// A failed download is not loaded, but it still releases the counter so loading ends.
		if (www.error == null) {
			level.LoadResourceFromJsonString(www.text);
		}
		mobileLoadingCount--;
		if (mobileLoadingCount <= 0) {
			FinishMobileLoading();
		}
	}

	public void BuyCoin(int coinIndex)
	{
		CloseDialog();
		// The product id is the configured prefix followed by the index, so index 2 gives prefix +
		// "2". The dialog is closed before the purchase starts.
		GetComponent<IAPHelper>().BuyProductID(GameConfig.CurrencyIAPPrefix + coinIndex);
	}

	public void BoughtCoin(int earnedGold)
	{
		// Zero or negative amounts credit nothing and show no dialog.
		if (earnedGold > 0) {
			FindObjectOfType<Player>().BoughtGold(earnedGold);
			OpenPurchaseFeedbackDialog(earnedGold);
		}
	}

	IEnumerator WaitForVerifyPaymentRequest(WWW www)
	{
		while (!www.isDone) {
			yield return new WaitForSeconds(1);
		}
		HideLoadingScene();
		if (www.isDone) {
			JSONNode theNode = SimpleJSON.JSONNode.Parse (www.text);
			// An "fvp" reply carries the credited amount in "eg". Any other reply shows the
			// feedback dialog with -1.
			if (theNode != null && theNode["mt"] != null && theNode["mt"].Value == "fvp") {
				int earnedGold = int.Parse(theNode["eg"].Value);				
				FindObjectOfType<Player>().BoughtGold(earnedGold);
				OpenPurchaseFeedbackDialog(earnedGold);
			}
			else
			{
				OpenPurchaseFeedbackDialog(-1);
			}
		} else {
			OpenPurchaseFeedbackDialog(-1);
		}
	}

	/// <summary>
	/// A Time.timeScale of 0 also stalls the WaitForSeconds polls in this class's coroutines until
	/// it returns to 1.
	/// </summary>
	void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown) {
			// pause the game
			Time.timeScale = 0;
		} else {
			// resume the game 
			Time.timeScale = 1;
		}
	}

	public void ResetArcadeProgress()
	{
		ShowLoadingScene("Syncing...");
		Player player = FindObjectOfType<Player>();
		player.ResetArcadeProgress();
		// Loading covers the screen until the player's sync ends, and then layout runs again.
		StartCoroutine(WaitForResetArcadeProgress(player));
	}

	IEnumerator WaitForResetArcadeProgress(Player player) {
		while (player.IsSyncing()) {
			yield return new WaitForSeconds(1);
		}
		HideLoadingScene();
		UpdateSize();
	}

	public void OpenConfirmResetDialog()
	{
		// The old dialog is destroyed first, so currentDialog never leaves an earlier dialog on
		// screen.
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/ConfirmResetDialog")) as GameObject;
		MoveInCurrentDialog();
	}

	public void OpenGiftFeedbackDialog(int earnedGold)
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/GiftFeedbackDialog")) as GameObject;
		// The earned gold is set after instantiation and before the slide-in starts.
		currentDialog.GetComponent<GiftFeedbackDialog>().SetEarnedGold(earnedGold);
		MoveInCurrentDialog();
	}

	public void OpenPurchaseFeedbackDialog(int earnedGold)
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/PurchaseFeedbackDialog")) as GameObject;
		currentDialog.GetComponent<PurchaseFeedbackDialog>().SetEarnedGold(earnedGold);
		MoveInCurrentDialog();
	}

	public void OpenMoreGamesDialog()
	{

	}

	/// <summary>
	/// Opens the hint dialog.
	/// </summary>
	/// <param name="availableBombs">Available bombs.</param>
	/// <param name="picture1CanBeShown">Picture1 can be shown.</param>
	/// <param name="picture2CanBeShown">Picture2 can be shown.</param>
	public void OpenHintsDialog(int availableBombs, bool picture1CanBeShown, bool picture2CanBeShown)
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/BoostersDialog")) as GameObject;
		currentDialog.GetComponent<BoostersDialog>().InitWithHintInfos(availableBombs, picture1CanBeShown, picture2CanBeShown);
		MoveInCurrentDialog();
	}

	public void OpenSettingsDialog()
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/SettingsDialog")) as GameObject;
		MoveInCurrentDialog();
	}

	public void OpenCoinDialog()
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}

		// Analytics
		if (Analytics.enabled) {

			Analytics.CustomEvent("openCoinDialog", new Dictionary<string, object>
			{
				{ "currentLevel", FindObjectOfType<Player>().currentArcadeLevel },
				{ "currentReveal", FindObjectOfType<Player>().currentArcadeRevealCount },
				{ "currentBomb", FindObjectOfType<Player>().currentArcadeBombCount },
				{ "remainingGold", FindObjectOfType<Player>().gold },
				{ "purchasedGold", FindObjectOfType<Player>().purchased }
			});
		}

		currentDialog = Instantiate(Resources.Load("Prefabs/BuyCoinDialog")) as GameObject;
		MoveInCurrentDialog();
	}

	public bool OpenSkipWatchAdsDialog()
	{
		// Returns true without opening anything when gameplay is not showing or loading covers it.
		// Returns false and leaves the open dialog as it is when another dialog is up. Otherwise
		// it opens the dialog and returns true.
		if (currentScene != gamePlayScene || loadingScene.activeSelf) { // game has ended
			return true;
		}
		if (currentDialog != null) {
			return false;
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/SkipWatchAdsDialog")) as GameObject;
		MoveInCurrentDialog();
		return true;
	}
	
	public void OpenStarDialog()
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/StarDialog")) as GameObject;
		MoveInCurrentDialog();
	}

	public void UpdateSizeIfMainMenuScene()
	{
		if (currentScene == mainMenuScene) {
			mainMenuScene.GetComponent<MainMenuScene>().UpdateSize();
		}
	}

	public bool hasStarDialog()
	{
		// True only when the open dialog carries a StarDialog component.
		return (currentDialog != null && currentDialog.GetComponent<StarDialog>() != null);
	}
	
	public void OpenRateDialog()
	{
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/RateDialog")) as GameObject;
		MoveInCurrentDialog();
	}

	public void CloseDialog()
	{
		// Opening and closing a dialog both reset the gameplay scene's last-input counter.
		if (currentScene == gamePlayScene) {	
			gamePlayScene.GetComponent<GamePlayScene>().ResetLastInputCounter();
		}
		dialogCover.SetActive(false);
		Destroy(currentDialog);
		currentDialog = null;
	}

	private void MoveInCurrentDialog()
	{
		if (currentScene == gamePlayScene) {	
			gamePlayScene.GetComponent<GamePlayScene>().ResetLastInputCounter();
		}
		// Parented after the cover, so the dialog draws above it.
		currentDialog.transform.SetParent(this.gameObject.transform, false);

		// Set position
		currentDialog.transform.localPosition = new Vector3(0, 0, 1);
		float dialogRatio = CurrentDialogRatio();
		currentDialog.transform.localScale = new Vector3(dialogRatio, dialogRatio, 1);

		ShowDialogCover();

		// Prevent user input
		GlobalState.allowUserInput = false;

		// Starts half a screen height plus 313 scaled units above centre, then eases down to
		// centre with overshoot (easeOutBack) over 0.4 s.
		currentDialog.transform.localPosition = new Vector3(0, Screen.height * 0.5f + 313 * GlobalState.MinRatio, 1);
		Hashtable moveInParams = new Hashtable();
		moveInParams.Add("position", new Vector3(0, 0, 1));
		moveInParams.Add("time", 0.4);
		moveInParams.Add("looptype", iTween.LoopType.none);
		moveInParams.Add("easeType", iTween.EaseType.easeOutBack);
		moveInParams.Add("oncomplete", "OnMoveInCurrentDialogComplete");
		moveInParams.Add("oncompletetarget", this.gameObject);
		iTween.MoveTo(currentDialog, moveInParams);
	}

	private float CurrentDialogRatio()
	{
		// A dialog taller than 95% of the screen after scaling shrinks to fit, and the result
		// reduces to 0.95 * Screen.height / height. For example, height 2400 with MinRatio 0.87 on
		// a 1920-pixel screen gives 2088 > 1824, so the scale is 0.76.
		if (currentDialog.GetComponent<RectTransform>().sizeDelta.y * GlobalState.MinRatio > Screen.height * 0.95f) { // resize the dialog
			return GlobalState.MinRatio * (Screen.height * 0.95f / (currentDialog.GetComponent<RectTransform>().sizeDelta.y * GlobalState.MinRatio));
		}
		return GlobalState.MinRatio;
	}

	private void OnMoveInCurrentDialogComplete()
	{
		// Allow user input
		GlobalState.allowUserInput = true;
	}

	public void ShowDialogCover() {
		dialogCover.SetActive(true);
	}

	public void GoToRankingScene()
	{
		if (currentScene != null) {
			currentScene.SetActive(false);
		}

		currentScene = rankingScene;
		currentScene.SetActive(true);
		UpdateSize();
		// UpdateStates runs after the scene is active and laid out.
		currentScene.GetComponent<RankingScene>().UpdateStates();
	}

	public void GoToMainMenuScene(bool animateFromBeginning = true)
	{
		if (currentScene != null) {
			currentScene.SetActive(false);
		}

		currentScene = mainMenuScene;
		currentScene.SetActive(true);

		UpdateSize();
		currentScene.GetComponent<MainMenuScene>().PlayEnterAnimation(animateFromBeginning);
		topBar.GetComponent<TopBar>().GoToMainMenuState();

		// Analytics
		if (!animateFromBeginning && Analytics.enabled) {
			
			Analytics.CustomEvent("enterGame", new Dictionary<string, object>
			{
				{ "currentLevel", FindObjectOfType<Player>().currentArcadeLevel },
				{ "currentReveal", FindObjectOfType<Player>().currentArcadeRevealCount },
				{ "currentBomb", FindObjectOfType<Player>().currentArcadeBombCount },
				{ "remainingGold", FindObjectOfType<Player>().gold },
				{ "purchasedGold", FindObjectOfType<Player>().purchased }
			});
		}
	}

	public void GoToGamePlayScene(int gameMode)
	{
		// Mode 1 enters directly. Mode 2 needs a random level of 1 or higher, and otherwise starts
		// one and waits for the sync behind the loading screen. Other values do nothing.
		if (gameMode == 1) {
			GoToGamePlaySceneForReal(gameMode);
		} else if (gameMode == 2) {
			Player player = FindObjectOfType<Player>();

			if (player.currentRandomLevel >= 1) {
				GoToGamePlaySceneForReal(gameMode);
			} else {
				ShowLoadingScene("Syncing...");
				player.startRandomLevel();
				StartCoroutine(WaitForStartRandomLevel(player));
			}
		}
	}

	IEnumerator WaitForStartRandomLevel(Player player) {
		while (player.IsSyncing()) {
			yield return new WaitForSeconds(1);
		}
		HideLoadingScene();
		GoToGamePlaySceneForReal(2);
	}

	public bool ReachLastArcadeLevel()
	{
		// True once the level passes the available count, for example level 301 with 300 levels.
		// The menu is then shown with animation if it is not already showing, and the last-level
		// dialog opens.
		bool result = FindObjectOfType<Player>().currentArcadeLevel > WebLevel.GetSingleton().getNumberOfAvailableLevels();
		if (result) {
			if (currentScene.GetComponent<MainMenuScene>() == null) {
				GoToMainMenuScene();
			}
			OpenLastLevelDialog();
		}
		return result;
	}

	public void OpenLastLevelDialog() {
		if (currentDialog != null) {
			Destroy(currentDialog);
		}
		currentDialog = Instantiate(Resources.Load("Prefabs/LastLevelDialog")) as GameObject;
		MoveInCurrentDialog();
	}

	public void ClaimFreeCoins()
	{
		Player player = FindObjectOfType<Player>();
		// Gold is compared right after the call, so the dialog shows the change made by the time
		// ClaimFreeCoins returns.
		int oldGold = player.gold;
		player.ClaimFreeCoins();
		OpenGiftFeedbackDialog(player.gold - oldGold);
	}

	IEnumerator WaitForClaimFreeCoins(Player player, int oldGold) {
		while (player.IsSyncing()) {
			yield return new WaitForSeconds(1);
		}
		HideLoadingScene();
		OpenGiftFeedbackDialog(player.gold - oldGold);
	}

	private void GoToGamePlaySceneForReal(int gameMode)
	{
		// Mode 1 stops here when no further level exists. ReachLastArcadeLevel has by then already
		// shown the menu and the dialog.
		if (gameMode == 1 && ReachLastArcadeLevel()) {
			return;
		}

		if (currentScene != null) {
			currentScene.SetActive(false);
		}

		currentScene = gamePlayScene;
		currentScene.SetActive(true);

		UpdateSize();
		currentScene.GetComponent<GamePlayScene>().EnterGame(gameMode);
	}

	private void UpdateSize()
	{
		// Ratios of real to reference size. A 1080x2400 portrait screen gives WidthRatio 0.87 and
		// HeightRatio about 1.09, so MinRatio is 0.87 and MaxRatio 1.09. Everything below reads
		// these, so they are set first.
		GlobalState.WidthRatio = Screen.width / GlobalState.OriginalWidth;
		GlobalState.HeightRatio = Screen.height / GlobalState.OriginalHeight;
		GlobalState.MinRatio = Mathf.Min(GlobalState.WidthRatio, GlobalState.HeightRatio);
		GlobalState.MaxRatio = Mathf.Max(GlobalState.WidthRatio, GlobalState.HeightRatio);

		// Update top bar
		topBar.transform.localPosition = new Vector3(-Screen.width * 0.5f, Screen.height * 0.5f, 1);
		topBar.GetComponent<TopBar>().UpdateSize();

		if (currentScene != null) {
			currentScene.transform.localPosition = new Vector3(0, 0, 1);
			// Every scene stored in currentScene, and loadingScene too, needs a BasicUI component
			// for this call.
			currentScene.GetComponent<BasicUI>().UpdateSize();
		}

		if (currentDialog != null) {
			float dialogRatio = CurrentDialogRatio();
			currentDialog.transform.localScale = new Vector3(dialogRatio, dialogRatio, 1);
		}

		// The cover is resized to the full screen in pixels.
		dialogCover.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

		loadingScene.transform.localPosition = new Vector3(0, 0, 1);
		loadingScene.GetComponent<BasicUI>().UpdateSize();
	}

	public void PlaySfx(string sfxName, float soundWeight = 1.0f)
	{
		// Unknown names play nothing. soundWeight is the volume scale for this one shot.
		if (sfxName == "pull-back") {
			source.PlayOneShot(pullBackSound, soundWeight);
		} else if (sfxName == "place") {
			source.PlayOneShot(placeSound, soundWeight);
		} else if (sfxName == "dialog-in") {
			source.PlayOneShot(dialogInSound, soundWeight);
		} else if (sfxName == "dialog-out") {
			source.PlayOneShot(dialogOutSound, soundWeight);
		} else if (sfxName == "victory") {
			source.PlayOneShot(victorySound, soundWeight);
		} else if (sfxName == "correct") {
			source.PlayOneShot(correctSound, soundWeight);
		}
	}

	void Update()
	{
		// Layout runs one frame after the change is detected, and then the flag clears.
		if (needUpdateSize) {
			UpdateSize();
			needUpdateSize = false;
		}

		float newWidth = Screen.width;
		float newHeight = Screen.height;
		if (currentWidth != newWidth || currentHeight != newHeight) {
			currentWidth = newWidth;
			currentHeight = newHeight;
			needUpdateSize = true;
		}

		// Only one key branch runs per frame, so on a frame with Space, Backspace, Delete or
		// Escape the typed characters are not forwarded.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			if (currentScene == gamePlayScene) {
				gamePlayScene.GetComponent<GamePlayScene>().OnSpaceKeyPressed();
			}
		}
		else if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Delete))
		{
			if (currentScene == gamePlayScene) {
				gamePlayScene.GetComponent<GamePlayScene>().OnDeleteKeyPressed();
			}
		}
		else if (Input.GetKeyUp(KeyCode.Escape)) {
			// On Android, Escape is ignored while loading shows. Otherwise it closes a dialog,
			// leaves gameplay if CanExit allows, or sends the app to the background.
			if (Application.platform == RuntimePlatform.Android && !loadingScene.activeSelf)
			{
				if (currentDialog != null) {
					CloseDialog();
				} else if (currentScene == gamePlayScene) {
					if (gamePlayScene.GetComponent<GamePlayScene>().CanExit()) {
						GoToMainMenuScene();
					}
				} else {
					// Calls moveTaskToBack on the current Android activity, which keeps the app
					// running instead of quitting it.
					AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
					activity.Call<bool>("moveTaskToBack", true);
				}
			}
		} else {
			string inputString = Input.inputString;
			foreach(char c in inputString)
			{
				// Only ASCII letters reach gameplay, each as a one-character string.
				if (currentScene == gamePlayScene && (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z'))
				{
					gamePlayScene.GetComponent<GamePlayScene>().EnterCharacter(c.ToString());
				}
			}
		}
		// This also covers startup with no level-file request: the counter is already 0, so
		// loading ends on the first frame.
		if (!finishedMobileLoading && mobileLoadingCount <= 0) {
			FinishMobileLoading();
		}
	}

	public void ShareLevel(int shareLevel) {
		// The level number goes in the lvl query parameter.
		Application.OpenURL(GameConfig.ShareLevelUrl + "?lvl=" + shareLevel);
	}

}
