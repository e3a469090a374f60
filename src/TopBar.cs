using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Bar along the top edge: the coin count with its shop button, and in play the level number and
/// a back button.
/// </summary>
public class TopBar : BasicUI, GoldListener {

	public GameObject goldText;
	public GameObject levelText;
	public GameObject backButton;
	public GameObject coinButton;

	void Awake() {
		// Player.Awake has already run, so its gold can be shown at once
		Player player = FindObjectOfType<Player>();
		player.AddGoldListener(this);
		UpdateGold(player.gold);
	}

	public void UpdateGold(int ingold) {
		goldText.GetComponent<Text>().text = ingold.ToString();
	}

	public void SetDisplayingLevel(int inlevel) {
		levelText.GetComponent<Text>().text = "LEVEL " + inlevel;
	}

	public void GoToMainMenuState() {
		levelText.SetActive(false);
		backButton.SetActive(false);
	}

	public void GoToGamePlayState() {
		levelText.SetActive(true);
		backButton.SetActive(true);
	}

	// Play cannot be left while the win screen shows
	public void GoToWonState() {
		backButton.SetActive(false);
	}

	/// <summary>
	/// The coin count swells a little and settles back.
	/// </summary>
	public void PlayEarnedCoinAnimation() {
		goldText.transform.localScale = new Vector3(1.3f, 1.3f, 1);

		Hashtable hashtable = new Hashtable();
		hashtable.Add("scale", new Vector3(1, 1, 1));
		hashtable.Add("time", 0.4f);
		hashtable.Add("looptype", iTween.LoopType.none);
		hashtable.Add("easeType", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(goldText, hashtable);
	}

	/// <summary>
	/// The bar keeps its design size scaled by MinRatio and stretches across the screen width.
	/// </summary>
	public override void UpdateSize() {
		float minRatio = GlobalState.MinRatio;
		transform.localScale = new Vector3(minRatio, minRatio, 1);
		GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / minRatio, GetComponent<RectTransform>().sizeDelta.y);
	}

	// Functions to be invoked from buttons
	public void OnBackButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		FindObjectOfType<AppDirector>().GoToMainMenuScene();
	}

	public void OnCoinButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().OpenCoinDialog();
	}
}
