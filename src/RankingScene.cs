/*
 * Shows a screen listing the player and their Facebook friends, ranked by score. Update polls
 * every frame until Player reports a friend count of zero or more and no pending score request,
 * then builds the board once. Rows are kept in rankingRecords, which a heap sort orders by
 * descending score. UpdateRankings then places rows 180 units apart and numbers them from 1.
 * UpdateStates refreshes only the player's own row and re-sorts. UpdateSize lays out the bars,
 * buttons and scroll view from the screen size and GlobalState.MinRatio.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RankingScene : BasicUI {
	
	public GameObject background;
	public GameObject rankingRecordLayer;
	public GameObject scrollView;
	public GameObject topBar;
	public GameObject bottomBar;
	public GameObject closeButton; 
	public GameObject inviteButton;
	public GameObject titleText;
	public GameObject loadingText;

	private bool createdLeaderboard = false;
	private List<GameObject> rankingRecords = new List<GameObject>();
	private GameObject playerRecord;

	// Use this for initialization
	void Awake() {
		
	}

	public void UpdateStates() {
		
		// playerRecord is set only in CreateLeaderboard, so before the board is built this method
		// does nothing.
		if (playerRecord != null) {
			playerRecord.GetComponent<RankingRecord>().SetScore(GameObject.FindObjectOfType<Player>().score);
			sortByScore();
			UpdateRankings();
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

		if (createdLeaderboard == false) {
			
			Player player = GameObject.FindObjectOfType<Player>();
			
			int numberOfFacebookFriends = player.GetNumberOfFacebookFriends();
			
			// A negative count is treated as not ready, so the check runs again next frame.
			if (numberOfFacebookFriends < 0) {
				return;
			}

			if (player.IsRequestingFriendScores()) {
				return;
			}

			// The flag is set before building, so the board is created only once.
			createdLeaderboard = true;

			loadingText.SetActive(false);
			
			CreateLeaderboard();
		}
	}

	public override void UpdateSize() {

		float minRatio = GlobalState.MinRatio;

		Vector3 adaptiveScale = new Vector3(minRatio, minRatio, 1);
		
		background.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		
		// Both bars are 134 design units tall, scaled by MinRatio, and anchored at the screen's
		// left edge, one at the top and one at the bottom; MinRatio 0.5 gives 67-pixel bars.
		topBar.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 134 * minRatio);
		topBar.transform.localPosition = new Vector3(-Screen.width * 0.5f, Screen.height * 0.5f, 1);
		
		titleText.transform.localScale = adaptiveScale;
		closeButton.transform.localScale = adaptiveScale;
		closeButton.transform.localPosition = new Vector3(Screen.width - 67 * minRatio, -67 * minRatio, 1);
		
		bottomBar.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 134 * minRatio);
		bottomBar.transform.localPosition = new Vector3(-Screen.width * 0.5f, -Screen.height * 0.5f, 1);
		
		inviteButton.transform.localScale = adaptiveScale;
		
		// Centres the 1202-unit-wide list: a 1000-pixel screen at MinRatio 0.5 gives a margin of
		// (1000 - 601) / 2 = 199.5.
		float marginLeftRight = (Screen.width - 1202 * GlobalState.MinRatio) * 0.5f;
		
		scrollView.transform.localPosition = new Vector3(marginLeftRight - Screen.width * 0.5f, Screen.height * 0.5f - (134 * GlobalState.MinRatio), 1);
		rankingRecordLayer.transform.localScale = new Vector3(GlobalState.MinRatio, GlobalState.MinRatio, 1);
	}

	public void CreateLeaderboard() {
		
		Player player = GameObject.FindObjectOfType<Player>();

		// The player's own row is added first and kept in playerRecord so UpdateStates can change
		// its score later.
		GameObject rankingRecord = Instantiate(Resources.Load("Prefabs/RankingRecord")) as GameObject;
		rankingRecord.transform.SetParent(rankingRecordLayer.transform, false);
		rankingRecord.GetComponent<RankingRecord>().SetFacebookUid(player.facebookUid);
		rankingRecord.GetComponent<RankingRecord>().SetScore(player.score);
		rankingRecords.Add(rankingRecord);

		playerRecord = rankingRecord;

		int numberOfFacebookFriends = player.GetNumberOfFacebookFriends();

		for (int i = 0; i < numberOfFacebookFriends; i++) {
			
			rankingRecord = Instantiate(Resources.Load("Prefabs/RankingRecord")) as GameObject;
			rankingRecord.transform.SetParent(rankingRecordLayer.transform, false);
			rankingRecord.GetComponent<RankingRecord>().SetFacebookUid(player.GetFriendUidAtIndex(i));
			rankingRecord.GetComponent<RankingRecord>().SetScore(player.GetFriendScoreAtIndex(i));
			rankingRecords.Add(rankingRecord);
		}
		
		// Content height is 180 for each row. The scroll view takes the screen height minus both
		// 134-unit bars.
		rankingRecordLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(1760, rankingRecords.Count * 180);
		scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollView.GetComponent<RectTransform>().sizeDelta.x, Screen.height - (134 + 134) * GlobalState.MinRatio);

		sortByScore();
		UpdateRankings();
	}

	/// <summary>
	/// Ranks follow list order after sorting, so equal scores still get different ranks.
	/// </summary>
	private void UpdateRankings() {

		for (int i = 0; i < rankingRecords.Count; i++) {

			GameObject rankingRecord = rankingRecords[i];
			rankingRecord.transform.localPosition = new Vector3(0, - 180 * i, 1);
			rankingRecord.GetComponent<RankingRecord>().SetRank(i + 1);
		}
	}

	/// <summary>
	/// Heap sort with a max-heap leaves scores in ascending order, and the final Reverse makes them
	/// descending. Lists of zero or one row are already in order.
	/// </summary>
	private void sortByScore() {

		if (rankingRecords.Count <= 1) {
			return;
		}

		heapifyByScore();

		// Each pass swaps the current maximum to the end of the unsorted range, shrinks the range
		// by one, and restores the heap on what is left.
		int sortIndex = rankingRecords.Count - 1; // end sort
		while (sortIndex > 0) {

			GameObject tmp = rankingRecords[sortIndex];
			rankingRecords[sortIndex] = rankingRecords[0];
			rankingRecords[0] = tmp;

			sortIndex = sortIndex - 1; // decrease range
			siftDownByScore(0, sortIndex);
		}

		rankingRecords.Reverse();
	}

	private void heapifyByScore() {
		
		// Starts at the last parent index; for 5 rows that is (5 - 2) / 2 = 1, so nodes 1 and then
		// 0 are sifted.
		for (int s = (rankingRecords.Count - 2) / 2; s >= 0; s--) {
			siftDownByScore(s, rankingRecords.Count - 1);
		}
	}

	/// <summary>
	/// endSiftIndex is inclusive. The node swaps with its larger child until neither child in range
	/// has a higher score.
	/// </summary>
	private void siftDownByScore(int startSiftIndex, int endSiftIndex) {
		
		int siftIndex = startSiftIndex;
		
		while ((siftIndex * 2 + 1) <= endSiftIndex) {
			
			int childIndex = siftIndex * 2 + 1;
			int swapIndex = siftIndex;
			
			if (rankingRecords[swapIndex].GetComponent<RankingRecord>().score < rankingRecords[childIndex].GetComponent<RankingRecord>().score) {
				swapIndex = childIndex;
			}
			
			if (childIndex + 1 <= endSiftIndex && rankingRecords[swapIndex].GetComponent<RankingRecord>().score < rankingRecords[childIndex + 1].GetComponent<RankingRecord>().score) {
				swapIndex = childIndex + 1;
			}
			
			if (swapIndex != siftIndex) {
				
				GameObject tmp = rankingRecords[siftIndex];
				rankingRecords[siftIndex] = rankingRecords[swapIndex];
				rankingRecords[swapIndex] = tmp;
				
				siftIndex = swapIndex;
			}
			else {
				return;
			}
		}
	}

	public void OnCloseButtonPressed() {

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		GameObject.FindObjectOfType<AppDirector>().GoToMainMenuScene(true);
	}

	public void OnInviteButtonPressed() {

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		GameObject.FindObjectOfType<AppDirector>().InviteFacebookFriends();
	}
}
