/*
 * Shows one leaderboard row with a Facebook user's name, rank and score, and loads their square
 * profile picture in the background. SetFacebookUid looks up the name through Player and starts
 * the picture download. SetScore stores the value that RankingScene sorts on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RankingRecord : MonoBehaviour {

	public GameObject profilePicture;
	public GameObject nameText;
	public GameObject rankText;
	public GameObject scoreText;

	private string facebookUid;
	
	private int _score;
	public int score {
		get {
			return _score;
		}
	}

	/// <summary>
	/// Shared by all rows and picked once per run, then appended to picture URLs as rnd. This
	/// varies the URL between runs while every row in a run uses the same value.
	/// </summary>
	private static int randomPreventCache = -1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetFacebookUid(string infacebookUid) {

		facebookUid = infacebookUid;

		nameText.GetComponent<Text>().text = GameObject.FindObjectOfType<Player>().GetFacebookName(facebookUid);

		loadFacebookProfilePicture();
	}

	public void SetScore(int inscore) {

		_score = inscore;

		scoreText.GetComponent<Text>().text = _score.ToString();
	}

	public void SetRank(int inrank) {
		rankText.GetComponent<Text>().text = inrank.ToString();
	}

	public void loadFacebookProfilePicture() {

		if (randomPreventCache < 0) {
			randomPreventCache = Mathf.FloorToInt(Random.value * int.MaxValue);
		}
		StartCoroutine(fetchProfilePic("https://graph.facebook.com/" + facebookUid + "/picture?type=square&rnd=" + randomPreventCache));
	}

	/// <summary>
	/// Waits for the download to finish, then wraps the whole texture in a sprite with a centre
	/// pivot and shows it over the image's own sprite.
	/// </summary>
	private IEnumerator fetchProfilePic(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		
		profilePicture.GetComponent<Image>().overrideSprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f)); 
	}
}
