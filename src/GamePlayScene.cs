/*
 * Runs one puzzle board with three clue lines, where the player spells each hidden answer by
 * pressing letter buttons into a temporary answer row. On entry, EnterGame clears the previous
 * board through InitiateParameters, GoToLevel builds question nodes and letter buttons from the
 * WebLevel singleton, and progress is restored from the Player. Every press leads to CheckAnswer,
 * which marks matched questions, saves solved-question bits through UpdateSubLevel and starts the
 * win sequence once all questions are solved. Two bitmasks are shared across the methods:
 * currentSubLevel holds one bit per solved question, and currentRevealCount holds one bit per
 * revealed answer slot. Boosters, rewarded ads and the per-frame Update loop change these masks
 * and then replay the same refresh steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GamePlayScene : BasicUI {

	/// <summary>
	/// Selects which Player progress fields are read: 1 uses the arcade fields and 2 the random
	/// fields; every per-mode branch below tests only these two values.
	/// </summary>
	private int currentGameMode;

	private int currentLevel;
	/// <summary>
	/// Bitmask of solved questions: bit i (value 2^i) is set when questionNodes[i] is answered, so
	/// 5 (binary 101) means the first and third clues are solved.
	/// </summary>
	private int currentSubLevel;
	/// <summary>
	/// Copied from the Player on entry and after a bomb booster; here it is only reported to
	/// analytics and checked by the idle skip-ads prompt in Update.
	/// </summary>
	private int currentBombCount;
	/// <summary>
	/// Bitmask of revealed answer slots: bit i reveals answerSlots[i]. Setting int.MaxValue sets
	/// every bit below the sign bit, which reveals every slot of a board with up to 31 slots.
	/// </summary>
	private int currentRevealCount;
	/// <summary>
	/// Set once the skip-level prompt has opened, so Update shows it at most once per board until
	/// InitiateParameters resets it.
	/// </summary>
	private bool shownSkipWatchAdsDialog;
	/// <summary>
	/// True from the moment the last question is solved until Continue starts the next board; most
	/// input handlers return early while it is set.
	/// </summary>
	private bool won;

	public GameObject background;
	public GameObject foreground;

	public GameObject characterTray;
	public GameObject answerTray;
	public GameObject answerSlotLayer;
	/// <summary>
	/// Width in layer units of the typed answer row. UpdateCurrentAnswerSlotPositions recomputes it
	/// and uses it to centre answerSlotLayer.
	/// </summary>
	private float totalAnswerSlotWidth;

	public GameObject syncText;
	public GameObject clearedText;
	public GameObject continueButton;
	public GameObject endGameElement;
	public GameObject clearButton;
	public GameObject shareButton;
	public GameObject shuffleButton;
	public GameObject rateButton;
	public GameObject likeButton;
	public GameObject freeCoinsButton;
	public GameObject hintsButton;

	public GameObject clearedAnswerTexts;
	public GameObject clearedAnswerText1;
	public GameObject clearedAnswerText2;
	public GameObject clearedAnswerText3;

	private int watchRewardAdsCount;

	public GameObject revealDialog;
	private AnswerSlot selectedAnswerSlot;

	/// <summary>
	/// Remembers which reward a finished rewarded ad should grant when Update sees the completion
	/// flag: 1 grants free coins, 2 skips the level and 0 means none is pending.
	/// </summary>
	private int watchingAdType;

	/// <summary>
	/// Seconds until the hints button pulses again; Update counts it down and resets it to 6 after
	/// each pulse.
	/// </summary>
	private float timeLeft = 6.0f;
	/// <summary>
	/// Seconds the board must be open before the skip-level ad prompt may appear.
	/// InitiateParameters sets it to 30 on level 7 and 45 on level 11, the only levels where Update
	/// decrements it.
	/// </summary>
	private float watchAdsDialogCounter = 100;
	/// <summary>
	/// Idle timer that must reach zero before the skip prompt can open. Input paths reset it to 2
	/// seconds, or 5 through ResetLastInputCounter, so the prompt never interrupts active play.
	/// </summary>
	private float lastInputCounter = 2;

	public GameObject questionNodeLayer;
	public GameObject tutorialFinger;

	private int counterForRate = 7;
	/// <summary>
	/// Counts completed boards between interstitials. OnContinueButtonPressed increments it up to 9
	/// and may show an ad only when it is already 9. Starting at 8, the first Continue raises it to
	/// 9 and the second may show an ad and reset it to 0.
	/// </summary>
	private int counterForAds = 8;

	/// <summary>
	/// Concatenation of the three answers of the board, built in GoToLevel. Its length feeds the
	/// skip booster and the hint-count arithmetic.
	/// </summary>
	private string answerString = string.Empty;
	private string fullAnswerString = string.Empty;
	/// <summary>
	/// Slots owned by the question nodes, appended node by node in GoToLevel. An index in this list
	/// is the bit position used in currentRevealCount.
	/// </summary>
	private List<GameObject> answerSlots = new List<GameObject>();
	private List<GameObject> characterButtons = new List<GameObject>();
	private List<GameObject> questionNodes = new List<GameObject>();
	/// <summary>
	/// The temporary row of letters the player is typing. These objects belong to this class, which
	/// destroys them on clear, delete, solve and board reset.
	/// </summary>
	private List<GameObject> currentAnswerSlots = new List<GameObject>();

	/// <summary>
	/// Delay before the win fade starts. PlayWonAnimation reads it and then restores it to 0.1, so
	/// the 3-second value set after a skip ad applies to one win only.
	/// </summary>
	private float wonDelay = 0.1f;

	void Awake() {
		// Hides the end-of-board overlay and disables Clear before the first frame, because the
		// typed row starts empty.
		endGameElement.SetActive(false);
		clearButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
	}

	public void ResetLastInputCounter() {
		// A longer idle window than the 2 seconds other input paths set, which holds back the skip
		// prompt for 5 seconds.
		lastInputCounter = 5.0f;
	}

	void Start() {
		rateButton.SetActive(true);
		likeButton.SetActive(false);
	}

	/// <summary>
	/// Returns false without changing state when arcade mode is requested after the last arcade
	/// level. Otherwise it rebuilds the board and returns true.
	/// </summary>
	public bool EnterGame(int gameMode) {
		if (gameMode == 1) {
			if (FindObjectOfType<AppDirector>().ReachLastArcadeLevel()) {
				return false;
			}
		}

		currentGameMode = gameMode;

		Player player = FindObjectOfType<Player>();
		// Level, solved-question mask, bomb count and reveal mask are read from the Player for the
		// chosen mode. Any other mode value leaves the previous board's values in place.
		if (currentGameMode == 1) {
			currentLevel = player.currentArcadeLevel;
			currentSubLevel = player.currentArcadeSubLevel;
			currentBombCount = player.currentArcadeBombCount;
			currentRevealCount = player.currentArcadeRevealCount;
		} else if (currentGameMode == 2) {
			currentLevel = player.currentRandomLevel;
			currentSubLevel = player.currentRandomSubLevel;
			currentBombCount = player.currentRandomBombCount;
			currentRevealCount = player.currentRandomRevealCount;
		}

		// Must run before GoToLevel: it destroys the previous board's nodes, slots and buttons.
		// GoToLevel only appends to these lists, so skipping it would leave two boards on screen.
		InitiateParameters();

		continueButton.SetActive(false);
		// A duration of zero applies the fades at once, so the sync message and the cleared texts
		// start invisible and can fade back in during the win sequence.
		syncText.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0, 0, false);
		endGameElement.SetActive(false);
		clearedText.SetActive(false);
		clearedText.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0, 0, true);
		clearedAnswerTexts.SetActive(false);
		clearedAnswerText1.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0, 0, true);
		clearedAnswerText2.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0, 0, true);
		clearedAnswerText3.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0, 0, true);

		GoToLevel(currentLevel);
		FindObjectOfType<TopBar>().SetDisplayingLevel(currentLevel);
		FindObjectOfType<TopBar>().GoToGamePlayState();

		// Replays saved progress: solved bits mark their questions correct, then reveal bits are
		// applied. firstTime keeps the correct sound and the sub-level save quiet on entry.
		UpdateSubLevelState();
		UpdateBoosterStates(firstTime: true);
		UpdateClearButton();
		// Run last so the freshly created nodes and buttons pick up the current screen layout.
		UpdateSize();
		return true;
	}

	/// <summary>
	/// Type 1 opens the reveal dialog without spending; the reveal is saved later in
	/// OnConfirmHintButtonPressed. Types 2–5 ask the Player to apply the booster and then wait for
	/// its sync. If CanUseBooster is false, the coin dialog opens instead.
	/// </summary>
	public void ConfirmUsingBooster(int confirmedBoosterType) {
		Player player = FindObjectOfType<Player>();
		if (player.CanUseBooster(confirmedBoosterType)) {

			if (confirmedBoosterType == 1) {
				FindObjectOfType<AppDirector>().CloseDialog();
				OpenRevealDialog();
				return;
			} else if (confirmedBoosterType == 2) {
				player.UseBooster(2, currentGameMode);
			} else if (confirmedBoosterType == 3) {
				// The skip booster receives the total answer length, so with three answers of 3, 4
				// and 5 letters it receives 12.
				FindObjectOfType<Player>().SkipLevel(currentGameMode, answerString.Length);
			} else if (confirmedBoosterType == 4) {
				// Buying a question passes the current mask with that question's bit set; with
				// currentSubLevel 2 (second question solved) this sends 3.
				FindObjectOfType<Player>().BuySubLevel(currentGameMode, currentSubLevel | 1);
			} else if (confirmedBoosterType == 5) {
				FindObjectOfType<Player>().BuySubLevel(currentGameMode, currentSubLevel | 2);
			}
			// The coroutine reloads the changed counts from the Player once syncing ends, so the
			// board reflects only what the Player accepted.
			StartCoroutine(WaitForUseBooster(player, confirmedBoosterType));
		} else {
			FindObjectOfType<AppDirector>().OpenCoinDialog();
		}
	}

	/// <summary>
	/// Polls the Player once a second while it syncs. On a sync error nothing is refreshed and the
	/// dialog stays open. On success the count that changed is copied back by booster type, then
	/// the board is redrawn.
	/// </summary>
	private IEnumerator WaitForUseBooster(Player player, int confirmedBoosterType) {
		while (player.IsSyncing()) {
			yield return new WaitForSeconds(1);
		}

		if (!player.GotSyncError()) {
			FindObjectOfType<AppDirector>().CloseDialog();
			if (confirmedBoosterType == 1) {
				if (currentGameMode == 1) {
					currentRevealCount = FindObjectOfType<Player>().currentArcadeRevealCount;
				} else if (currentGameMode == 2) {
					currentRevealCount = FindObjectOfType<Player>().currentRandomRevealCount;
				}
			} else if (confirmedBoosterType == 2) {
				if (currentGameMode == 1) {
					currentBombCount = FindObjectOfType<Player>().currentArcadeBombCount;
				} else if (currentGameMode == 2) {
					currentBombCount = FindObjectOfType<Player>().currentRandomBombCount;
				}
			} else if (confirmedBoosterType == 3) {
				// Setting every bit reveals every slot, which makes each question fully revealed
				// and therefore solved by UpdateBoosterStates below.
				currentRevealCount = int.MaxValue;
			}
			else if (confirmedBoosterType == 4 ||
			         confirmedBoosterType == 5) {
				if (currentGameMode == 1) {
					currentSubLevel = FindObjectOfType<Player>().currentArcadeSubLevel;
				} else if (currentGameMode == 2) {
					currentSubLevel = FindObjectOfType<Player>().currentRandomSubLevel;
				}
			}

			if (UnityEngine.Analytics.Analytics.enabled) {
				var eventName = "useBooster";
				var eventData = new Dictionary<string, object>();
				eventData.Add("usedBooster", confirmedBoosterType);
				eventData.Add("currentLevel", currentLevel);
				eventData.Add("currentReveal", currentRevealCount);
				eventData.Add("currentBomb", currentBombCount);
				eventData.Add("remainingGold", FindObjectOfType<Player>().gold);
				eventData.Add("purchasedGold", FindObjectOfType<Player>().purchased);
				UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
			}

			// Gives the player 2 idle seconds before the skip prompt may appear after a booster.
			lastInputCounter = 2.0f;
			UpdateSubLevelState();
			// Applies the new reveal or solved bits. It returns true when a question became fully
			// revealed, which decides whether the reveal sound is skipped.
			bool justGotCorrect = UpdateBoosterStates();
			if (confirmedBoosterType == 1) {
				ManageRevealHint(justGotCorrect: justGotCorrect);
				// A newly revealed letter may complete the word already typed in the row, so the
				// row is rechecked against the answers.
				CheckAnswer(justGotCorrect: false);
			}
			ShowTutorialScene();
		}
		Debug.Log("end WaitForUseBooster");
	}

	public bool CanExit() {
		// Leaving is refused while the end-of-board overlay is shown or a win is in progress.
		return endGameElement != null && !endGameElement.activeSelf && !won;
	}

	/// <summary>
	/// Keyboard entry. It matches letters case-insensitively and presses the first free, unbombed
	/// button in the current shuffled order. When no such button exists, the key does nothing.
	/// </summary>
	public void EnterCharacter(string incharacter) {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		if (revealDialog.activeSelf) {
			return;
		}
		
		if (FindObjectOfType<AppDirector>().hasStarDialog()) {
			return;
		}
		
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject characterButtonGameObject = characterButtons[i];
			CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
			if (!characterButton.bombed && !characterButton.used && characterButton.characterString.ToUpper() == incharacter.ToUpper()) {
				PressCharacterButton(characterButton);
				break;
			}
		}
	}

	public void OnHintButtonPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}

		if (won) {
			return;
		}
		
		if (FindObjectOfType<AppDirector>().hasStarDialog()) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		
		// Counts bombed buttons so the hints dialog knows how many bombs can still be offered.
		int sumOfBombed = 0;
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject characterButtonGameObject = characterButtons[i];
			CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
			if (characterButton.bombed) {
				sumOfBombed++;
			}
		}
		Debug.Log("answerString.Length: " + answerString.Length);
		Debug.Log("sumOfBombed: " + sumOfBombed);
		// Bomb count offered, capped at 3 below. For example, 9 answer letters and 2 bombed
		// buttons give 13 - 9 - 2 = 2, so the dialog gets 2.
		int leftCount = 13 - answerString.Length - sumOfBombed;

		// The two flags tell the dialog whether questions 0 and 1 are still unsolved, which is
		// read from bits 1 and 2 of the sub-level mask.
		FindObjectOfType<AppDirector>().OpenHintsDialog(Mathf.Min(leftCount, 3),
			(currentSubLevel & 1) != 1,
			(currentSubLevel & 2) != 2);
	}

	/// <summary>
	/// Builds the next board in the same mode; the Player has already advanced the level at win
	/// time. When a board was entered, it may open the rate dialog or an interstitial, and never
	/// both on the same press.
	/// </summary>
	public void OnContinueButtonPressed() {
		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);

		won = false;
		bool entered = EnterGame(gameMode: currentGameMode);

		bool openingRateAlert = false;
		
		if (entered) {
			if (currentGameMode == 1) {
				FindObjectOfType<TopBar>().PlayEarnedCoinAnimation();
			}

			Player player = FindObjectOfType<Player>();
			if (player.rateMode == 1) {
				// The rate dialog opens from level 13 on in arcade mode, or at any level in the
				// other mode.
				if (currentLevel >= 13 || currentGameMode != 1) {
					FindObjectOfType<AppDirector>().OpenRateDialog();
					counterForRate = 0;
					openingRateAlert = true;
				}
			}
			
			if (counterForAds < 9) {
				counterForAds++;
			} else {
				// An interstitial needs the counter at 9, no rate dialog this press, a Player with
				// no purchases and level 9 or higher. If no ad is ready, the counter stays at 9,
				// so the next Continue tries again.
				if (!openingRateAlert && player.purchased <= 0 && currentLevel >= 9) {
					// Any exception from the ads helper is swallowed, so an ad failure cannot
					// block moving to the next board.
					try {
						if (AdsHelper.GetSingleton().IsThereAnyAdsReady()) {
							counterForAds = 0;
							AdsHelper.GetSingleton().ShowAds();
						}
					} catch (System.Exception) {
						// do nothing
					}
				}
			}
		}
	}

	public void OnSpaceKeyPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		// Space acts as Continue only while the end-of-board overlay is visible.
		if (endGameElement.activeSelf) {
			OnContinueButtonPressed();
		}
	}

	public void OnDeleteKeyPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		if (revealDialog.activeSelf) {
			return;
		}
		
		// Nothing has been typed yet, so there is no letter to take back and no sound plays.
		if (currentAnswerSlots.Count == 0) {
			return;
		}
		
		// Takes back the most recently typed letter. Buttons with the same letter can be swapped
		// freely, so the first used, unbombed button with that letter is released.
		AnswerSlot lastAnswerSlot = currentAnswerSlots[currentAnswerSlots.Count - 1].GetComponent<AnswerSlot>();
		string lastCharacterString = lastAnswerSlot.characterString;
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject characterButtonGameObject = characterButtons[i];
			CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
			if (!characterButton.bombed && characterButton.used && characterButton.characterString == lastCharacterString) {
				RemoveCurrentAnswerSlot(lastAnswerSlot);
				lastAnswerSlot.RemoveCharacter();
				characterButton.ReleaseCharacter();
				UpdateClearButton();
				break;
			}
		}
		
		ShowTutorialScene();
		FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
	}

	public void OnShuffleButtonPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}

		if (won) {
			return;
		}
		
		if (FindObjectOfType<AppDirector>().hasStarDialog()) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		ShuffleCharactersButtons();
		ShowTutorialScene();
	}

	private void ShuffleCharactersButtons() {
		// Fisher–Yates shuffle: Random.Range with integer bounds excludes the upper bound, so
		// index i swaps with a uniformly chosen index from i to Count-1, giving every order the
		// same chance.
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject temp = characterButtons[i];
			int randomIndex = Random.Range(i, characterButtons.Count);
			characterButtons[i] = characterButtons[randomIndex];
			characterButtons[randomIndex] = temp;
		}
		UpdateCharacterButtonPositions();
	}

	/// <summary>
	/// Empties the typed row after a word is solved. Buttons still marked used stay used, because
	/// UpdateSpentCharacterButtons has already chosen which letters the remaining answers still
	/// need.
	/// </summary>
	private void ClearCurrentAnswerSlotsAndButtons() {
		while (currentAnswerSlots.Count > 0) {
			GameObject currentAnswerSlotGameObject = currentAnswerSlots[0];
			currentAnswerSlots.RemoveAt(0);
			Destroy(currentAnswerSlotGameObject);
		}
		totalAnswerSlotWidth = 0;
		UpdateCurrentAnswerSlotPositions();
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject characterButtonGameObject = characterButtons[i];
			if (!characterButtonGameObject.GetComponent<CharacterButton>().used) {
				characterButtonGameObject.GetComponent<CharacterButton>().ReleaseCharacter();
			}
		}
	}

	public void OnClearButtonPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		if (FindObjectOfType<AppDirector>().hasStarDialog()) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
		
		// no removal of characterbutton
		List<string> characterStringsToRelease = new List<string>();
		// Letters are collected before the slots are destroyed, so each can release one matching
		// button afterwards.
		while (currentAnswerSlots.Count > 0) {
			GameObject currentAnswerSlotGameObject = currentAnswerSlots[0];
			characterStringsToRelease.Add(currentAnswerSlotGameObject.GetComponent<AnswerSlot>().characterString);
			currentAnswerSlots.RemoveAt(0);
			Destroy(currentAnswerSlotGameObject);
		}
		
		for (int j = 0; j < characterStringsToRelease.Count; j++) {
			string characterStringToRelease = characterStringsToRelease[j];
			for (int i = 0; i < characterButtons.Count; i++) {
				GameObject characterButtonGameObject = characterButtons[i];
				CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
				// The break releases exactly one button per typed letter, so two typed A's release
				// two A buttons.
				if (!characterButton.bombed && characterButton.used && characterButton.characterString == characterStringToRelease) {
					characterButton.ReleaseCharacter();
					break;
				}
			}
		}
		totalAnswerSlotWidth = 0;
		UpdateCurrentAnswerSlotPositions();
		UpdateClearButton();
		ShowTutorialScene();
	}

	public void OnRateButtonPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		if (UnityEngine.Analytics.Analytics.enabled) {
			var eventName = "rateButtonPressed";
			var eventData = new Dictionary<string, object>();
			eventData.Add("currentLevel", currentLevel);
			eventData.Add("currentReveal", currentRevealCount);
			eventData.Add("currentBomb", currentBombCount);
			eventData.Add("remainingGold", FindObjectOfType<Player>().gold);
			eventData.Add("purchasedGold", FindObjectOfType<Player>().purchased);
			eventData.Add("scene", "ingame");
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		// Marks the rate prompt as handled; Update hides the rate button once the mode is Remind.
		FindObjectOfType<Player>().SaveRateMode(RateMode.Remind);
		// Identifiers containing that marker open the store-specific app scheme; all others open
		// the generic market listing for this app.
		if (Application.identifier.Contains("amazon")) {
			Application.OpenURL("amzn://apps/android?p=" + Application.identifier);
		} else {
			Application.OpenURL("market://details?id=" + Application.identifier);
		}
	}

	public void OnLikeButtonPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		FindObjectOfType<Player>().SaveRateMode(RateMode.Remind);
	}

	public void OnShareButtonPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		if (FindObjectOfType<AppDirector>().hasStarDialog()) {
			return;
		}
		
		if (UnityEngine.Analytics.Analytics.enabled) {
			var eventName = "shareLevelOnFacebook";
			var eventData = new Dictionary<string, object>();
			eventData.Add("currentLevel", currentLevel);
			eventData.Add("currentReveal", currentRevealCount);
			eventData.Add("currentBomb", currentBombCount);
			eventData.Add("remainingGold", FindObjectOfType<Player>().gold);
			eventData.Add("purchasedGold", FindObjectOfType<Player>().purchased);
			
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		FindObjectOfType<AppDirector>().ShareLevel(currentLevel);
	}

	/// <summary>
	/// Appends three question nodes and the level's letter buttons to the lists, so the lists must
	/// be empty first, as InitiateParameters leaves them. The order of answerSlots built here fixes
	/// which reveal bit belongs to which slot.
	/// </summary>
	private void GoToLevel(int inlevel) {
		
		// Fades the foreground out over half a second, uncovering the new board after the win
		// sequence left it opaque.
		foreground.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0, 0.5f, true);
		
		currentLevel = inlevel;
		answerString = string.Empty;
		
		int lineCount = 3;
		float leftWidth = 0;
		float rightWidth = 0;
		
		for (int i = 0; i < lineCount; i++) {
			string clue = WebLevel.GetSingleton().getClueOfLevelAtIndex(currentLevel, i);
			string answer = WebLevel.GetSingleton().getAnswerOfLevelAtIndex(currentLevel, i);
			answerString += answer;

			// A clue side of 2 places the clue on the right; any other value places it on the
			// left.
			bool revealedOnRight = WebLevel.GetSingleton().getClueSideOfLevelAtIndex(currentLevel, i) == 2;
			
			GameObject questionNodeGameObject = Instantiate(Resources.Load("Prefabs/QuestionNode")) as GameObject;
			questionNodeGameObject.transform.SetParent(questionNodeLayer.transform, false);
			questionNodeGameObject.GetComponent<QuestionNode>().InitWithClueAndAnswerString(clue, answer, revealedOnRight);
			if (GlobalState.IsVertical) {
				// Rows sit at y = 267, 0 and -267 in portrait and 200, 0 and -200 in landscape,
				// top to bottom.
				questionNodeGameObject.transform.localPosition = new Vector3(0, 267 - 267 * i, 0);
			} else {
				questionNodeGameObject.transform.localPosition = new Vector3(0, 200 - 200 * i, 0);
			}
			questionNodes.Add(questionNodeGameObject);
			
			leftWidth = Mathf.Max(leftWidth, questionNodeGameObject.GetComponent<QuestionNode>().GetLeftWidth());
			rightWidth = Mathf.Max(rightWidth, questionNodeGameObject.GetComponent<QuestionNode>().GetRightWidth());
			
			// Appends this node's slots to answerSlots, so node 0's slots get the lowest reveal
			// bits.
			questionNodeGameObject.GetComponent<QuestionNode>().RetrieveAnswerSlots(answerSlots);
		}

		// Shifts every row by half the difference of the widest left and right parts to centre the
		// block. For example, left 400 and right 300 move each row 50 units right.
		float layerOffset = leftWidth - rightWidth;
		for (int i = 0; i < lineCount; i++) {
			GameObject questionNodeGameObject = questionNodes[i];
			questionNodeGameObject.transform.localPosition = new Vector3(layerOffset * 0.5f, questionNodeGameObject.transform.localPosition.y, 0);
		}
		
		// Every character of the level's letter string becomes its own button, duplicates
		// included.
		string allCharactersString = WebLevel.GetSingleton().getAvailableCharactersOfLevel(currentLevel);
		char[] chars = allCharactersString.ToCharArray();
		for (int i = 0; i < chars.Length; i++) {
			string s = chars[i].ToString();
			GameObject characterButtonGameObject = Instantiate(Resources.Load("Prefabs/CharacterButton")) as GameObject;
			characterButtonGameObject.transform.SetParent(characterTray.transform, false);
			characterButtonGameObject.GetComponent<CharacterButton>().InitWithCharacter(s);
			characterButtons.Add(characterButtonGameObject);
			characterButtonGameObject.GetComponent<CharacterButton>().ResetAll();
		}
		
		// Randomises the tray, and its UpdateCharacterButtonPositions call also sets the first
		// layout.
		ShuffleCharactersButtons();
		
		UpdateSubLevelState();
		UpdateBoosterStates(firstTime: true);
	}

	/// <summary>
	/// Returns the characters in ascending char-value order, so "TAB" gives "ABT". Null and empty
	/// input both return the empty string.
	/// </summary>
	string SortedString(string str)
	{
		// Handle null or empty string
		if (str == null || str == string.Empty)
			return string.Empty;
		
		// Convert to char array, sort, and return as string
		char[] chars = str.ToCharArray();
		System.Array.Sort(chars);
		return new string(chars);
	}

	/// <summary>
	/// Lays buttons out in a grid with 170-unit columns and 180-unit rows. The first pass uses 7
	/// per row and the second overwrites it with a row length chosen by button count.
	/// </summary>
	void UpdateCharacterButtonPositions() {
		
		int row = 0;
		int column = 0;
		
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject characterButtonGameObject = characterButtons[i];
			row = Mathf.FloorToInt(i / 7);
			column = i % 7;
			characterButtonGameObject.transform.localPosition = new Vector3(-510 + 170 * column, -90 + 180 * row, 0);
		}

		// new logic

		int numCharacterInOneRow = 7;
		float leftPos = 510;
		// Up to 7 buttons use rows of 4, up to 9 rows of 5, up to 11 rows of 6, and anything
		// larger keeps the default of 7. leftPos is (perRow - 1) × 85, which centres the first row
		// on x = 0.
		if (characterButtons.Count <= 7) {
			numCharacterInOneRow = 4;
			leftPos = 255;
		} else if (characterButtons.Count <= 9) {
			numCharacterInOneRow = 5;
			leftPos = 340;
		} else if (characterButtons.Count <= 11) {
			numCharacterInOneRow = 6;
			leftPos = 425;
		} else if (characterButtons.Count <= 7) {
			numCharacterInOneRow = 7;
			leftPos = 510;
		}

		// With 9 buttons, 5 per row and leftPos 340, the first row sits at x = -340, -170, 0, 170
		// and 340 with y = -90, and the remaining four buttons go to y = 90.
		for (int i = 0; i < characterButtons.Count; i++) {
			GameObject characterButtonGameObject = characterButtons[i];
			column = i % numCharacterInOneRow;
			row = i / numCharacterInOneRow;
			characterButtonGameObject.transform.localPosition = new Vector3(-leftPos + 170 * column, -90 + 180 * row, 0);
		}

		// Puts the hints button at the right end of the top row's x range, one row up.
		hintsButton.transform.localPosition = new Vector3(leftPos, 90, 0);
	}
	
	/// <summary>
	/// Points the tutorial finger at the next letter to press, and only on arcade level 1. The
	/// finger follows the first unsolved question in bit order and spells a fixed three-letter word
	/// for it. It hides once the typed row drifts from the expected prefix.
	/// </summary>
	private void ShowTutorialScene() {
		if (currentLevel != 1 || currentGameMode != 1) {
			tutorialFinger.SetActive(false);
			return;
		}
		if (revealDialog.activeSelf || won) {
			tutorialFinger.SetActive(false);
			return;
		}
		
		string currentString = string.Empty;
		for (int i = 0; i < currentAnswerSlots.Count; i++) {
			GameObject currentAnswerSlotGameObject = currentAnswerSlots[i];
			AnswerSlot currentAnswerSlot = currentAnswerSlotGameObject.GetComponent<AnswerSlot>();
			currentString += currentAnswerSlot.characterString;
		}
		
		string neededCharacterString = string.Empty;
		if ((currentSubLevel & 1) != 1) {
			if (currentString == string.Empty) {
				neededCharacterString = "B";
			} else if (currentString == "B") {
				neededCharacterString = "A";
			} else if (currentString == "BA") {
				neededCharacterString = "T";
			}
		} else if ((currentSubLevel & 2) != 2) {
			if (currentString == string.Empty) {
				neededCharacterString = "F";
			} else if (currentString == "F") {
				neededCharacterString = "A";
			} else if (currentString == "FA") {
				neededCharacterString = "N";
			}
		} else if ((currentSubLevel & 4) != 4) {
			if (currentString == string.Empty) {
				neededCharacterString = "H";
			} else if (currentString == "H") {
				neededCharacterString = "O";
			} else if (currentString == "HO") {
				neededCharacterString = "T";
			}
		}
		
		Debug.Log("neededCharacterString: " + neededCharacterString);
		if (neededCharacterString == string.Empty) {
			tutorialFinger.SetActive(false);
		} else {
			for (int i = 0; i < characterButtons.Count; i++) {
				GameObject characterButtonGameObject = characterButtons[i];
				CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
				// No break, so when several free buttons carry the letter, the finger ends on the
				// last one in list order.
				if (characterButton.characterString == neededCharacterString && !characterButton.used && !characterButton.bombed) {
					tutorialFinger.transform.position = characterButtonGameObject.transform.position;
					tutorialFinger.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Resets per-board state. It destroys every object the board created and empties the four
	/// lists, so GoToLevel can rebuild. The skip-prompt timers are set for the new level here.
	/// </summary>
	private void InitiateParameters() {
		revealDialog.SetActive(false);
		selectedAnswerSlot = null;
		
		while (currentAnswerSlots.Count > 0) {
			GameObject currentAnswerSlotGameObject = currentAnswerSlots[0];
			currentAnswerSlots.RemoveAt(0);
			Destroy(currentAnswerSlotGameObject);
		}
		totalAnswerSlotWidth = 0;
		
		while (answerSlots.Count > 0) {
			GameObject answerSlotGameObject = answerSlots[0];
			answerSlots.RemoveAt(0);
			Destroy(answerSlotGameObject);
		}
		
		while (characterButtons.Count > 0) {
			GameObject characterButtonGameObject = characterButtons[0];
			characterButtons.RemoveAt(0);
			Destroy(characterButtonGameObject);
		}
		
		while (questionNodes.Count > 0) {
			GameObject questionNodeGameObject = questionNodes[0];
			questionNodes.RemoveAt(0);
			Destroy(questionNodeGameObject);
		}

		// Only levels 7 and 11 arm the skip-ads prompt in Update; the value of 100 is set for all
		// other levels, but Update does not count it down there.
		if (currentLevel == 7) {
			watchAdsDialogCounter = 30;
		} else if (currentLevel == 11) {
			watchAdsDialogCounter = 45;
		} else {
			watchAdsDialogCounter = 100;
		}
		shownSkipWatchAdsDialog = false;
		lastInputCounter = 2.0f;
	}

	// Returns justGotCorrect
	private bool UpdateBoosterStates(bool firstTime = false) {
		
		for (int i = 0; i < questionNodes.Count; i++) {
			GameObject questionNodeGameObject = questionNodes[i];
			QuestionNode questionNode = questionNodeGameObject.GetComponent<QuestionNode>();
			// Wipes letters from slots of unsolved questions so the reveal pass starts from a
			// clean state.
			questionNode.ResetAllAnswerSlotsIfNotCorrected();
		}
		
		for (int i = 0; i < answerSlots.Count; i++) {
			// Slot i maps to bit 2^i. A mask of 5 (binary 101) reveals slots 0 and 2 and leaves
			// slot 1 hidden.
			int slotBit = Mathf.FloorToInt(Mathf.Pow(2, i));
			int bit = slotBit & currentRevealCount;
			if (bit == slotBit) {
				GameObject answerSlotGameObject = answerSlots[i];
				AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();
				answerSlot.Reveal();
			}
		}
		
		bool justGotCorrect = false;
		for (int i = 0; i < questionNodes.Count; i++) {
			GameObject questionNodeGameObject = questionNodes[i];
			QuestionNode questionNode = questionNodeGameObject.GetComponent<QuestionNode>();
			if (!questionNode.isAnsweredCorrectly && questionNode.AreAllAnswerSlotsRevealed()) {
				questionNode.AnsweredCorrectly();
				justGotCorrect = true;
			}
		}
		
		if (justGotCorrect) {
			// Recomputes which tray letters are still needed now that a question is no longer
			// open.
			UpdateSpentCharacterButtons();
		}
		
		// On board entry the sound and the sub-level save are skipped, because the solved state
		// was just loaded from the Player.
		if (justGotCorrect && !firstTime) {
			FindObjectOfType<AppDirector>().PlaySfx("correct", 1.0f);
			UpdateSubLevel();
		}
		
		return justGotCorrect;
	}

	/// <summary>
	/// Has two modes. While the reveal dialog is open, a press picks the target slot for the hint
	/// and empties it if it holds a letter. Otherwise it removes that letter from the typed row,
	/// releases a matching button and rechecks the answer.
	/// </summary>
	public void PressAnswerSlot(AnswerSlot answerSlot, bool needSfx = true) {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		if (FindObjectOfType<AppDirector>().hasStarDialog()) {
			return;
		}
		
		if (revealDialog.activeSelf) {
			// Only one slot may be selected for a hint at a time, so the previous choice is
			// cleared first.
			if (selectedAnswerSlot != null) {
				selectedAnswerSlot.DeselectedForHint();
			}
			if (answerSlot.characterString != string.Empty) {
				string answerSlotString = answerSlot.characterString;
				for (int i = 0; i < characterButtons.Count; i++) {
					GameObject characterButtonGameObject = characterButtons[i];
					CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
					if (!characterButton.bombed && characterButton.used && characterButton.characterString == answerSlotString) {
						answerSlot.RemoveCharacter();
						characterButton.ReleaseCharacter();
						UpdateClearButton();
						break;
					}
				}
			}
			
			answerSlot.SelectedForHint();
			selectedAnswerSlot = answerSlot;
			if (needSfx) {
				FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
			}
		} else {
			string answerSlotString = answerSlot.characterString;
			for (int i = 0; i < characterButtons.Count; i++) {
				GameObject characterButtonGameObject = characterButtons[i];
				CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
				// Only the first used, unbombed button with that letter is released, and the break
				// stops further matches.
				if (!characterButton.bombed && characterButton.used && characterButton.characterString == answerSlotString) {
					RemoveCurrentAnswerSlot(answerSlot);
					answerSlot.RemoveCharacter();
					characterButton.ReleaseCharacter();
					UpdateClearButton();
					if (needSfx) {
						FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
					}
					CheckAnswer(justGotCorrect: false);
					break;
				}
			}
		}

		ShowTutorialScene();
	}
	
	/// <summary>
	/// Ignores slots that are not in the typed row, such as a question node's own slots, so they
	/// are never destroyed here.
	/// </summary>
	private void RemoveCurrentAnswerSlot(AnswerSlot answerSlot) {
		if (!currentAnswerSlots.Contains(answerSlot.gameObject)) {
			return;
		}
		currentAnswerSlots.Remove(answerSlot.gameObject);
		Destroy(answerSlot.gameObject);
		UpdateCurrentAnswerSlotPositions();
	}
	
	private void UpdateCurrentAnswerSlotPositions() {
		for (int i = 0; i < currentAnswerSlots.Count; i++) {
			GameObject currentAnswerSlotGameObject = currentAnswerSlots[i];
			// Slot centres are 118 apart, which is the 106-unit slot plus a 12-unit gap; the first
			// centre is at 53, half a slot width.
			currentAnswerSlotGameObject.transform.localPosition = new Vector3(0 + 118 * i + 53, 0, 0);
		}
		
		if (currentAnswerSlots.Count == 0) {
			totalAnswerSlotWidth = 0;
		} else {
			// For 3 slots this gives 3 × 106 + 2 × 12 = 342.
			totalAnswerSlotWidth = currentAnswerSlots.Count * 106 + (currentAnswerSlots.Count - 1) * 12;
		}

		// new logic
		if (currentAnswerSlots.Count == 11) {
			// Rows of 11, 12 or 13 letters are scaled down to 0.9, 0.85 or 0.8 so a long typed
			// word still fits.
			answerSlotLayer.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		} else if (currentAnswerSlots.Count == 12) {
			answerSlotLayer.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
		} else if (currentAnswerSlots.Count == 13) {
			answerSlotLayer.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		} else {
			answerSlotLayer.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		// Moves the layer left by half the scaled width to centre the row. For 3 slots at scale 1,
		// x is -171; for 12 slots at 0.85, it is -1404 × 0.5 × 0.85 = -596.7.
		answerSlotLayer.transform.localPosition = new Vector3(-totalAnswerSlotWidth * 0.5f * answerSlotLayer.transform.localScale.x, 0, 0);
	}
	
	/// <summary>
	/// Unlike the other input paths it has no input or win checks of its own. It adds the letter to
	/// the end of the typed row, marks the button used and then checks for a solve.
	/// </summary>
	public void PressCharacterButton(CharacterButton characterButton) {
		string characterString = characterButton.characterString;

		GameObject answerSlotGameObject = Instantiate(Resources.Load("Prefabs/AnswerSlot")) as GameObject;
		answerSlotGameObject.transform.SetParent(answerSlotLayer.transform, false);
		answerSlotGameObject.GetComponent<AnswerSlot>().InitWithAnswerCharacter(characterString);
		answerSlotGameObject.transform.localPosition = new Vector3(0 + 118 * currentAnswerSlots.Count + 53, 0, 0);
		
		answerSlotGameObject.GetComponent<AnswerSlot>().EnterCharacter(characterString);
		answerSlotGameObject.GetComponent<AnswerSlot>().WhitenText();
		
		currentAnswerSlots.Add(answerSlotGameObject);
		
		characterButton.UseCharacter();
		UpdateCurrentAnswerSlotPositions();
		UpdateClearButton();
		
		bool justGotCorrect = CheckAnswer(justGotCorrect: false);
		ShowTutorialScene();
		// A solve plays its own sound in CheckAnswer, so the place sound only plays when the press
		// did not solve a question.
		if (!justGotCorrect) {
			FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		}
	}

	void UpdateClearButton() {
		// Every caller resets the idle timer through here, which holds back the skip prompt for 2
		// seconds after any edit.
		clearButton.GetComponent<UnityEngine.UI.Button>().interactable = (currentAnswerSlots.Count >= 1);
		lastInputCounter = 2.0f;
	}

	// Returns justGotCorrect
	bool CheckAnswer(bool justGotCorrect = false) {
		string currentString = string.Empty;
		for (int i = 0; i < currentAnswerSlots.Count; i++) {
			GameObject currentAnswerSlotGameObject = currentAnswerSlots[i];
			AnswerSlot currentAnswerSlot = currentAnswerSlotGameObject.GetComponent<AnswerSlot>();
			currentString += currentAnswerSlot.characterString;
		}
		
		int numberOfWordsCorrected = 0;
		for (int i = 0; i < questionNodes.Count; i++) {
			QuestionNode questionNode = questionNodes[i].GetComponent<QuestionNode>();
			if (questionNode.isAnsweredCorrectly) {
				numberOfWordsCorrected++;
			} else {
				string frontRevealedString = questionNode.RetrieveFrontRevealedString();
				string backRevealedString = questionNode.RetrieveBackRevealedString();
				
				// For example, if a node's answer is "HOTEL" and its front revealed string is
				// "HO", typing "TEL" matches the second form.
				if (currentString == questionNode.answerString ||
					frontRevealedString + currentString == questionNode.answerString ||
					currentString + backRevealedString == questionNode.answerString) {
					questionNode.AnsweredCorrectly();
					justGotCorrect = true;
					numberOfWordsCorrected++;
				}
			}
		}
		
		if (justGotCorrect) {
			UpdateSpentCharacterButtons();
			ClearCurrentAnswerSlotsAndButtons();
			UpdateClearButton();
		}
		
		// Checked only while not yet won, so the win sequence starts once. It credits the Player
		// per mode and blocks all input until the continue button finishes its tween or the sync
		// fails.
		if (!won && numberOfWordsCorrected >= questionNodes.Count) {
			won = true;
			ClearCurrentAnswerSlotsAndButtons();
			UpdateClearButton();
			if (currentGameMode == 1) {
				FindObjectOfType<Player>().wonArcade();
			} else if (currentGameMode == 2) {
				FindObjectOfType<Player>().startRandomLevel();
			}

			GlobalState.allowUserInput = false;
			PlayWonAnimation();
		}

		if (justGotCorrect) {
			FindObjectOfType<AppDirector>().PlaySfx("correct", 1.0f);

			if (!won) {
				// Saves the new solved bit unless this solve ended the board. UpdateSubLevel then
				// calls CheckAnswer again, which recurses only if another question newly matches.
				UpdateSubLevel();
			}
		}
		
		return justGotCorrect;
	}
	
	// Animation For Gameplay
	public void PlayWonAnimation() {
		Debug.Log("PlayWonAnimation");
		FindObjectOfType<TopBar>().GoToWonState();

		Hashtable hashtable = new Hashtable();
		hashtable.Add("color", Color.white);
		hashtable.Add("delay", wonDelay);
		hashtable.Add("time", 1.0f);
		hashtable.Add("looptype", iTween.LoopType.none);
		hashtable.Add("oncomplete", "PlayWonAnimationForReal");
		hashtable.Add("oncompletetarget", this.gameObject);

		wonDelay = 0.1f;
		
		iTween.ColorTo(foreground, hashtable);
	}

	public void PlayWonAnimationForReal() {
		Debug.Log("PlayWonAnimationForReal");
		// Fades the foreground to fully opaque over half a second, which the next GoToLevel fades
		// away again.
		foreground.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(1, 0.5f, false);
		endGameElement.SetActive(true);
		PlayWonAnimationPart2(1.0f);
	}

	/// <summary>
	/// Shows the result only after the Player has finished syncing the win. While syncing, a sync
	/// message fades in and a coroutine retries with zero delay. Arcade mode shows the three full
	/// answers as search links, and the other mode shows the cleared-level text.
	/// </summary>
	private void PlayWonAnimationPart2(float delay) {
		Debug.Log("PlayWonAnimationPart2: " + delay);
		if (FindObjectOfType<Player>().IsSyncing()) {
			syncText.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(1, delay, false);
			StartCoroutine(WaitForWonArcade(FindObjectOfType<Player>()));
		} else {

			Hashtable hashtable = new Hashtable();
			hashtable.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
			hashtable.Add("time", 0.6);
			hashtable.Add("delay", delay);
			hashtable.Add("looptype", iTween.LoopType.none);
			hashtable.Add("easeType", iTween.EaseType.easeOutBack);
			// Stars and the victory sound start together with the scale-in of the text.
			hashtable.Add("onstart", "PlayStars");
			hashtable.Add("onstarttarget", this.gameObject);

			if (currentGameMode == 1) {
				clearedText.SetActive(false);
				clearedAnswerTexts.SetActive(true);
				clearedAnswerTexts.transform.localScale = new Vector3(0, 0, 1f);

				clearedText.GetComponent<UnityEngine.UI.Text>().text = "LEVEL\n\n" + currentLevel + "\n\nCLEARED!";
				clearedAnswerText1.GetComponent<UnityEngine.UI.Text>().text = WebLevel.GetSingleton().getFullAnswerOfLevelAtIndex(currentLevel, 0);
				clearedAnswerText2.GetComponent<UnityEngine.UI.Text>().text = WebLevel.GetSingleton().getFullAnswerOfLevelAtIndex(currentLevel, 1);
				clearedAnswerText3.GetComponent<UnityEngine.UI.Text>().text = WebLevel.GetSingleton().getFullAnswerOfLevelAtIndex(currentLevel, 2);

				// Each answer becomes a search link: the text is lower-cased and its spaces become
				// '+', so "Hot Dog" is sent as "hot+dog".
				clearedAnswerText1.GetComponent<UrlButton>().SetUrl("https://www.google.co.th/#q=define+" + clearedAnswerText1.GetComponent<UnityEngine.UI.Text>().text.ToLower().Replace(' ', '+'));
				clearedAnswerText2.GetComponent<UrlButton>().SetUrl("https://www.google.co.th/#q=define+" + clearedAnswerText2.GetComponent<UnityEngine.UI.Text>().text.ToLower().Replace(' ', '+'));
				clearedAnswerText3.GetComponent<UrlButton>().SetUrl("https://www.google.co.th/#q=define+" + clearedAnswerText3.GetComponent<UnityEngine.UI.Text>().text.ToLower().Replace(' ', '+'));

				clearedAnswerText1.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(1, 0, true);
				clearedAnswerText2.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(1, 0, true);
				clearedAnswerText3.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(1, 0, true);

				iTween.ScaleTo(clearedAnswerTexts, hashtable);
			} else if (currentGameMode == 2) {
				clearedAnswerTexts.SetActive(false);
				clearedText.SetActive(true);
				clearedText.transform.localScale = new Vector3(0, 0, 1f);
				clearedText.GetComponent<UnityEngine.UI.Text>().text = "LEVEL\n\n" + currentLevel + "\n\nCLEARED!";
				clearedText.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(1, 0, true);
				iTween.ScaleTo(clearedText, hashtable);
			}
			
			continueButton.SetActive(true);
			syncText.GetComponent<UnityEngine.UI.Text>().CrossFadeAlpha(0, 0, false);
			continueButton.transform.localScale = new Vector3(0, 0, 1f);
			
			hashtable = new Hashtable();
			hashtable.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
			hashtable.Add("time", 0.6);
			// The continue button scales in 0.2 seconds after the texts. Its completion handler
			// re-enables input.
			hashtable.Add("delay", delay + 0.2f);
			hashtable.Add("looptype", iTween.LoopType.none);
			hashtable.Add("easeType", iTween.EaseType.easeOutBack);
			hashtable.Add("oncomplete", "DoneContinueButtonTween");
			hashtable.Add("oncompletetarget", this.gameObject);
			iTween.ScaleTo(continueButton, hashtable);
		}
	}
	
	private IEnumerator WaitForWonArcade(Player player) {
		// Polls the sync for the win. If it fails, "Connection Lost" shows with the continue
		// button, and input is let through again.
		while (player.IsSyncing()) {
			yield return new WaitForSeconds(1);
		}
		// On a sync error the continue button appears without its tween, so input is re-enabled
		// here instead.
		if (player.GotSyncError()) {
			syncText.GetComponent<UnityEngine.UI.Text>().text = "Connection Lost";
			continueButton.SetActive(true);
			GlobalState.allowUserInput = true;
		} else {
			PlayWonAnimationPart2(0);
		}
	}

	void DoneContinueButtonTween() {
		GlobalState.allowUserInput = true;
	}

	/// <summary>
	/// The particle object removes itself through ParticleSystemAutoDestroy once it stops, since
	/// looping is turned off.
	/// </summary>
	private void PlayStars() {
		GameObject stars = Instantiate(Resources.Load("Prefabs/StarsYellow")) as GameObject;
		stars.transform.position = new Vector3(clearedText.transform.position.x, clearedText.transform.position.y, -3);
		stars.GetComponent<ParticleSystem>().startSize = 1.2f * GlobalState.MinRatio;
		stars.GetComponent<ParticleSystem>().startSize = 1.6f * GlobalState.MinRatio;
		stars.GetComponent<ParticleSystem>().loop = false;
		stars.AddComponent<ParticleSystemAutoDestroy>();
		FindObjectOfType<AppDirector>().PlaySfx("victory", 0.25f);
	}

	/// <summary>
	/// Sets bit 2^i for each solved node. A save only happens when the mask actually changed and
	/// the board is not won.
	/// </summary>
	void UpdateSubLevel() {
		int lastSubLevel = currentSubLevel;
		for (int i = 0; i < questionNodes.Count; i++) {
			GameObject questionNodeGameObject = questionNodes[i];
			QuestionNode questionNode = questionNodeGameObject.GetComponent<QuestionNode>();
			int questionBit = Mathf.FloorToInt(Mathf.Pow(2, i));
			if (questionNode.isAnsweredCorrectly) {
				currentSubLevel |= questionBit;
			}
		}
		// Re-runs the check so the win is detected when this solve completed the last question.
		CheckAnswer(justGotCorrect: false);

		if (lastSubLevel != currentSubLevel && !won) {
			FindObjectOfType<Player>().SaveSubLevel(currentGameMode, currentSubLevel);
		}
	}
	
	/// <summary>
	/// Marks a node solved when its bit is set in currentSubLevel, for example after loading or
	/// buying a question. It refreshes the tray when anything changed.
	/// </summary>
	void UpdateSubLevelState() {
		bool justGotCorrect = false;
		for (int i = 0; i < questionNodes.Count; i++) {
			GameObject questionNodeGameObject = questionNodes[i];
			QuestionNode questionNode = questionNodeGameObject.GetComponent<QuestionNode>();
			int questionBit = Mathf.FloorToInt(Mathf.Pow(2, i));
			if ((questionBit & currentSubLevel) == questionBit && !questionNode.isAnsweredCorrectly) {
				questionNode.AnsweredCorrectly();
				justGotCorrect = true;
			}
		}

		if (justGotCorrect) {
			UpdateSpentCharacterButtons();
		}
	}
	
	/// <summary>
	/// Keeps enough tray letters for the unsolved answers and marks every other button used. For
	/// each letter it keeps the largest count any single unsolved answer needs: "ALL" and "LA" keep
	/// one A and two L's. The loop assumes the three nodes GoToLevel creates.
	/// </summary>
	void UpdateSpentCharacterButtons() {
		List<string> characterStrings = new List<string>();
		List<long> characterCounts = new List<long>();
		for (int j = 0; j < 3; j++) {
			QuestionNode questionNode = questionNodes[j].GetComponent<QuestionNode>();

			if (questionNode.isAnsweredCorrectly) {
				continue;
			}

			// variables for each question node
			string currentString = questionNode.answerString;
			List<string> currentCharacterStrings = new List<string>();
			List<long> currentCharacterCounts = new List<long>();
			for (int i = 0; i < currentString.Length; i++) {
				string characterString = currentString[i] + "";
				if (currentCharacterStrings.Contains(characterString)) {
					currentCharacterCounts[currentCharacterStrings.IndexOf(characterString)]++;
				} else {
					currentCharacterStrings.Add(characterString);
					currentCharacterCounts.Add(1);
				}
			}
			
			// sum up the characters on the characters layers
			for (int i = 0; i < currentCharacterStrings.Count; i++) {
				string characterString = currentCharacterStrings[i];
				long count = currentCharacterCounts[i];
				if (characterStrings.Contains(characterString)) {
					int index = characterStrings.IndexOf(characterString);
					if (characterCounts[index] < count) {
						characterCounts[index] = count;
					}
				} else {
					characterStrings.Add(characterString);
					characterCounts.Add(count);
				}
			}
		}
		string answerCharacters = string.Empty;
		for (int i = 0; i < characterStrings.Count; i++) {
			string character = characterStrings[i];
			// Expands the counts into a pool string, so A:1 and L:2 become "ALL".
			for (long count = characterCounts[i]; count > 0; count--) {
				answerCharacters += character;
			}
		}
		for (int i = 0; i < characterButtons.Count; i++) {
			CharacterButton characterButton = characterButtons[i].GetComponent<CharacterButton>();
			// A button whose letter is still in the pool is released and takes one letter out of
			// the pool, so later duplicates beyond the needed count become used.
			if (answerCharacters.Contains(characterButton.characterString)) {
				characterButton.ReleaseCharacter();
				answerCharacters = answerCharacters.Remove(answerCharacters.IndexOf(characterButton.characterString, System.StringComparison.CurrentCultureIgnoreCase), 1);
			} else {
				characterButton.UseCharacter();
			}
		}
	}
	
	/// <summary>
	/// Runs each frame. It syncs the rate button with the Player, pulses the hints button, drives
	/// the idle skip-ads prompt, keeps ads loaded, shows the free-coin countdown and applies the
	/// reward of a finished rewarded ad.
	/// </summary>
	void Update() {
		
		Player player = FindObjectOfType<Player>();
		rateButton.SetActive(player.rateMode != RateMode.Remind);
		likeButton.SetActive(false);
		
		timeLeft -= Time.deltaTime;
		// Every 6 seconds the hints button jumps to 1.15 scale and eases back to 1 over 0.6
		// seconds.
		if (timeLeft < 0) {
			hintsButton.transform.localScale = new Vector3(1.15f, 1.15f, 1);
			Hashtable hash = new Hashtable();
			hash.Add("scale", new Vector3(1, 1, 1));
			hash.Add("time", 0.6f);
			hash.Add("looptype", iTween.LoopType.none);
			hash.Add("easeType", iTween.EaseType.easeOutExpo);
			iTween.ScaleTo(hintsButton, hash);
			
			timeLeft = 6f;
		}
		
		if (player.dbMode == "mobile" && !won && AdsHelper.GetSingleton().IsThereAnyAdsSupport() && !shownSkipWatchAdsDialog) {
			if (currentLevel == 7 || currentLevel == 11) {
			
			// The prompt appears only when no reveal or bomb has been used on this board, both
			// timers have run out and a rewarded ad is ready. The flag is set only when the dialog
			// actually opened, so a failed open retries on later frames.
			if (currentRevealCount == 0 && currentBombCount == 0) {
					watchAdsDialogCounter -= Time.deltaTime;
					lastInputCounter = System.Math.Max(0, lastInputCounter - Time.deltaTime);
					if (watchAdsDialogCounter < 0 && lastInputCounter <= 0 && AdsHelper.GetSingleton().IsThereAnyRewardedAdsReady()) {
						if (FindObjectOfType<AppDirector>().OpenSkipWatchAdsDialog()) {
							shownSkipWatchAdsDialog = true;
						}
					}
				}
			}
		}
		
		if (player.playerId >= 1 || player.dbMode == "mobile") {
			AdsHelper.GetSingleton().LoadRewardedIfNeeded();
			AdsHelper.GetSingleton().LoadInterstitialIfNeeded();
			
			System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			// Current time in milliseconds since the Unix epoch, the same scale as the Player's
			// regen timestamp.
			long currentEpochTime = (long)(System.DateTime.UtcNow - epochStart).TotalMilliseconds;
			
			long freeGoldTimeLeft = player.freeGoldRegenCounter - currentEpochTime;
			// When the regen time has passed, the button shows the ad offer;
			// OnFreeCoinsButtonPressed checks for this exact text, so the label also serves as the
			// ready flag.
			if (freeGoldTimeLeft < 0) {
				if (AdsHelper.GetSingleton().IsThereAnyRewardedAdsReady()) {
					freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().text = "Ads -> 60 Coins";
				} else {
					freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().text = "No Ads available";
				}
				if (freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().fontSize != 38) {
					freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().fontSize = 38;
				}
			} else {
				if (freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().fontSize != 56) {
					freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().fontSize = 56;
				}
				
				// Milliseconds become an HH:MM:SS countdown: 3,725,000 ms is 3725 s, so hh = 1, mm
				// = 2, ss = 5, shown as "01:02:05".
				freeGoldTimeLeft /= 1000;
				long hh = freeGoldTimeLeft / (60*60);
				long mm = (freeGoldTimeLeft - hh*60*60)/60;
				long ss = freeGoldTimeLeft - hh*60*60 - mm*60;
				string hhString = string.Empty;
				if (hh < 10) {
					hhString = "0" + hh;
				} else {
					hhString = string.Empty + hh;
				}
				
				string mmString = string.Empty;
				if (mm < 10) {
					mmString = "0" + mm;
				} else {
					mmString = string.Empty + mm;
				}
				
				string ssString = string.Empty;
				if (ss < 10) {
					ssString = "0" + ss;
				} else {
					ssString = string.Empty + ss;
				}
				
				freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().text = hhString + ":" + mmString + ":" + ssString;
			}
		}
		
		// The ads helper raises this static flag when a rewarded ad completes; it is cleared here
		// so each completion grants its reward once, chosen by watchingAdType.
		if (AdsHelper.completedAdmobRewarded) {
			AdsHelper.completedAdmobRewarded = false;
			if (watchingAdType == 1) {
				WatchedAdsForFreeCoins();
			} else if (watchingAdType == 2) {
				WatchedAdsToSkipResult();
			}
			watchingAdType = 0;
		}
	}

	/// <summary>
	/// Puts the board into hint-picking mode. The first empty, unrevealed and unsolved slot is
	/// preselected. If no such slot exists, the first unrevealed slot is emptied and selected, and
	/// the unrevealed slots return to their normal state.
	/// </summary>
	void OpenRevealDialog() {
		revealDialog.SetActive(true);

		//check empty answer
		bool selectedEmpty = false;
		for (int i = 0; i < answerSlots.Count; i++) {
			GameObject answerSlotGameObject = answerSlots[i];
			AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();
			if (!answerSlot.revealed && !answerSlot.corrected) {
				answerSlot.EnterSelectingHintMode();
				// selectedEmpty stops the selection after the first empty slot; later slots still
				// enter picking mode.
				if (answerSlot.characterString == string.Empty && !selectedEmpty) {
					selectedEmpty = true;
					answerSlot.SelectedForHint();
					selectedAnswerSlot = answerSlot;
				}
			}
		}

		if (!selectedEmpty) {
			for (int i = 0; i < answerSlots.Count; i++) {
				GameObject answerSlotGameObject = answerSlots[i];
				AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();
				if (!answerSlot.revealed) {
					if (answerSlot.characterString != string.Empty) {
						string answerSlotString = answerSlot.characterString;
						for (int j = 0; j < characterButtons.Count; j++) {
							GameObject characterButtonGameObject = characterButtons[j];
							CharacterButton characterButton = characterButtonGameObject.GetComponent<CharacterButton>();
							if (!characterButton.bombed && characterButton.used && characterButton.characterString == answerSlotString) {
								answerSlot.RemoveCharacter();
								characterButton.ReleaseCharacter();
								UpdateClearButton();
								break;
							}
						}
					}
					answerSlot.SelectedForHint();
					selectedAnswerSlot = answerSlot;
					selectedEmpty = true;
					break;
				}
			}

			for (int i = 0; i < answerSlots.Count; i++) {
				GameObject answerSlotGameObject = answerSlots[i];
				AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();
				if (answerSlot.revealed) {
					continue;
				}
				answerSlot.EnterNormalState();
			}
		}
		
		ShowTutorialScene();
	}
	
	/// <summary>
	/// Leaves hint mode after a confirmed reveal. The place sound is skipped when the reveal solved
	/// a question or won the board, because those play their own sounds.
	/// </summary>
	private void ManageRevealHint(bool justGotCorrect) {
		revealDialog.SetActive(false);
		if (selectedAnswerSlot != null) {
			selectedAnswerSlot = null;
		}

		if (!won && !justGotCorrect) {
			FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
		}
	}

	/// <summary>
	/// Adds the bit of the chosen slot to the reveal mask and saves it; picking slot 3 adds 2^3 =
	/// 8. The coroutine then reloads the mask and applies it once the Player sync ends.
	/// </summary>
	public void OnConfirmHintButtonPressed() {
		if (selectedAnswerSlot == null) {
			return;
		}
		int i = answerSlots.IndexOf(selectedAnswerSlot.gameObject);
		Player player = FindObjectOfType<Player>();
		player.SaveRevealCount(currentRevealCount + Mathf.FloorToInt(Mathf.Pow(2, i)), currentGameMode);
		StartCoroutine(WaitForUseBooster(player, 1));
	}

	/// <summary>
	/// Leaves hint mode without spending: it clears the selection and returns the unrevealed,
	/// unsolved slots to normal input.
	/// </summary>
	public void OnCancelHintButtonPressed() {
		revealDialog.SetActive(false);
		if (selectedAnswerSlot != null) {
			selectedAnswerSlot.DeselectedForHint();
			selectedAnswerSlot = null;
		}
		
		for (int i = 0; i < answerSlots.Count; i++) {
			GameObject answerSlotGameObject = answerSlots[i];
			AnswerSlot answerSlot = answerSlotGameObject.GetComponent<AnswerSlot>();
			if (!answerSlot.revealed && !answerSlot.corrected) {
				answerSlot.LeaveSelectingHintMode();
			}
		}
		FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
		ShowTutorialScene();
	}
	
	/// <summary>
	/// Lays the screen out for the current orientation. Portrait scales elements by MinRatio, and
	/// landscape by 0.73 × HeightRatio. Tray and dialog widths are divided by their scale so that,
	/// after scaling, they span the full screen width.
	/// </summary>
	public override void UpdateSize() {
		
		float minRatio = GlobalState.MinRatio;
		float widthRatio = GlobalState.WidthRatio;
		float heightRatio = GlobalState.HeightRatio;
		
		Vector3 adaptiveScale = new Vector3(minRatio, minRatio, 1);
		
		background.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		foreground.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

		// Bottom Line
		freeCoinsButton.transform.localScale = adaptiveScale;
		likeButton.transform.localScale = adaptiveScale;
		rateButton.transform.localScale = adaptiveScale;
		shuffleButton.transform.localScale = adaptiveScale;
		clearButton.transform.localScale = adaptiveScale;
		shareButton.transform.localScale = adaptiveScale;
		
		// The free-coins button sits 192 × WidthRatio in from the right edge and 210 × HeightRatio
		// below the top; the like and rate buttons mirror it on the left.
		freeCoinsButton.transform.localPosition = new Vector3(Screen.width * 0.5f - 192 * widthRatio, Screen.height * 0.5f - 210*heightRatio , 0);
		likeButton.transform.localPosition = new Vector3(-Screen.width * 0.5f + 192 * widthRatio, Screen.height * 0.5f - 210 * heightRatio, 0);
		rateButton.transform.localPosition = likeButton.transform.localPosition;
		
		if (GlobalState.IsVertical) {
			tutorialFinger.transform.localScale = adaptiveScale;
			characterTray.transform.localScale = adaptiveScale;
			answerTray.transform.localScale = adaptiveScale;
			
			characterTray.transform.localPosition = new Vector3(0 * widthRatio, -764 * heightRatio, 0);
			answerTray.transform.localPosition = new Vector3(0 * widthRatio, -344 * heightRatio, 0);
			
			characterTray.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / characterTray.transform.localScale.x, 680);
			answerTray.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / answerTray.transform.localScale.x, answerTray.GetComponent<RectTransform>().sizeDelta.y);
			
			revealDialog.transform.localScale = adaptiveScale;
			revealDialog.transform.localPosition = new Vector3(0 * widthRatio, -764 * heightRatio, 0);
			revealDialog.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / revealDialog.transform.localScale.x, 680);
			
			shuffleButton.transform.localPosition = new Vector3(-525 * widthRatio, -176 * heightRatio, 0);
			clearButton.transform.localPosition = new Vector3(-386 * widthRatio, -176 * heightRatio, 0);
			shareButton.transform.localPosition = new Vector3(525 * widthRatio, -176 * heightRatio, 0);
			
			questionNodeLayer.transform.localScale = adaptiveScale;
			questionNodeLayer.transform.localPosition = new Vector3(questionNodeLayer.transform.localPosition.x, 360 * heightRatio, 0);

			endGameElement.transform.localScale = adaptiveScale;
		} else {
			const float landscapeRatio = 0.73f;
			Vector3 landscapeScale = new Vector3(heightRatio * landscapeRatio, heightRatio * landscapeRatio, 1);
			tutorialFinger.transform.localScale = landscapeScale;
			characterTray.transform.localScale = landscapeScale;
			answerTray.transform.localScale = landscapeScale;
			
			// In landscape the trays are anchored upward from the bottom edge, at 243 and 566
			// scaled units.
			characterTray.transform.localPosition = new Vector3(0 * widthRatio, -Screen.height * 0.5f + 243 * heightRatio * landscapeRatio, 0);
			answerTray.transform.localPosition = new Vector3(0 * widthRatio, -Screen.height * 0.5f + 566 * heightRatio * landscapeRatio, 0);

			characterTray.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / characterTray.transform.localScale.x, characterTray.GetComponent<RectTransform>().sizeDelta.y);
			answerTray.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / answerTray.transform.localScale.x, answerTray.GetComponent<RectTransform>().sizeDelta.y);

			revealDialog.transform.localScale = landscapeScale;
			revealDialog.transform.localPosition = new Vector3(0 * widthRatio, characterTray.transform.localPosition.y, 0);
			revealDialog.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / revealDialog.transform.localScale.x, revealDialog.GetComponent<RectTransform>().sizeDelta.y);

			// In landscape the shuffle, clear and share buttons share the free-coins button's
			// top-row height.
			shuffleButton.transform.localPosition = new Vector3(-Screen.width * 0.5f + 465 * widthRatio, freeCoinsButton.transform.localPosition.y, 0);
			clearButton.transform.localPosition = new Vector3(-Screen.width * 0.5f + 604 * widthRatio, freeCoinsButton.transform.localPosition.y, 0);
			shareButton.transform.localPosition = new Vector3(Screen.width * 0.5f - 465 * widthRatio, freeCoinsButton.transform.localPosition.y, 0);
			
			questionNodeLayer.transform.localScale = landscapeScale;
			questionNodeLayer.transform.localPosition = new Vector3(0, 120 * heightRatio, 0);
			endGameElement.transform.localScale = landscapeScale;
		}
		// The finger follows a button's world position, so it is placed again after the layout
		// moves.
		ShowTutorialScene();
	}
	
	public void OnClearedTextPressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
	}
	
	public void OnClearedAnswerText1Pressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
	}
	
	public void OnClearedAnswerText2Pressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
	}

	public void OnClearedAnswerText3Pressed() {
		
		if (!GlobalState.allowUserInput) {
			return;
		}
		
		if (won) {
			return;
		}
		
		FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
	}
	
	/// <summary>
	/// Starts a rewarded ad only when the button shows the ad offer and an ad is ready. Otherwise,
	/// or if showing throws, only the pull-back sound plays.
	/// </summary>
	public void OnFreeCoinsButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		if (won) {
			return;
		}
		
		if (freeCoinsButton.GetComponentInChildren<UnityEngine.UI.Text>().text == "Ads -> 60 Coins" && AdsHelper.GetSingleton().IsThereAnyRewardedAdsReady()) {
			watchRewardAdsCount++;

			if (UnityEngine.Analytics.Analytics.enabled) {
				var eventName = "watchRewardedVideo";
				var eventData = new Dictionary<string, object>();
				eventData.Add("currentLevel", currentLevel);
				eventData.Add("currentReveal", currentRevealCount);
				eventData.Add("currentBomb", currentBombCount);
				eventData.Add("watchRewardAdsCount", watchRewardAdsCount);
				eventData.Add("remainingGold", FindObjectOfType<Player>().gold);
				eventData.Add("purchasedGold", FindObjectOfType<Player>().purchased);
				
				UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
			}
			
			try {
				FindObjectOfType<AppDirector>().PlaySfx("place", 1.0f);
				// Set before showing the ad so Update can route the completion flag to the coin
				// reward.
				watchingAdType = 1;
				AdsHelper.GetSingleton().ShowRewardedAds(WatchedAdsForFreeCoins);
			} catch (System.Exception) {
				FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
			}
		} else {
			FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1.0f);
		}
	}

	/// <summary>
	/// Skips the level with a rewarded ad. If no ad is ready or showing it throws, the skip is
	/// granted at once.
	/// </summary>
	public void WatchAdsToSkip() {
		
		if (UnityEngine.Analytics.Analytics.enabled) {
			var eventName = "watchAdsToSkipLevel";
			var eventData = new Dictionary<string, object>();
			eventData.Add("currentLevel", currentLevel);
			eventData.Add("currentReveal", currentRevealCount);
			eventData.Add("currentBomb", currentBombCount);
			eventData.Add("remainingGold", FindObjectOfType<Player>().gold);
			eventData.Add("purchasedGold", FindObjectOfType<Player>().purchased);
			
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
		}

		if (AdsHelper.GetSingleton().IsThereAnyRewardedAdsReady()) {
			try {
				watchingAdType = 2;
				AdsHelper.GetSingleton().ShowRewardedAds(WatchedAdsToSkipResult);
			} catch (System.Exception) {
				WatchedAdsToSkipResult();
			}
		} else {
			WatchedAdsToSkipResult();
		}
	}

	/// <summary>
	/// Sets every reveal bit, which solves all questions through UpdateBoosterStates and starts the
	/// win sequence with a 3-second delay.
	/// </summary>
	private void WatchedAdsToSkipResult() {
		currentRevealCount = int.MaxValue;
		wonDelay = 3.0f;
		UpdateSubLevelState();
		UpdateBoosterStates();

		// Lowering the counter to 7 means two more Continue presses are needed before an
		// interstitial can show.
		if (counterForAds > 7) {
			counterForAds = 7;
		}
		ShowTutorialScene();
	}

	private void WatchedAdsForFreeCoins() {
		// The coin grant itself is left to AppDirector.
		FindObjectOfType<AppDirector>().ClaimFreeCoins();
	}
}
