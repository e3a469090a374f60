using UnityEngine;
using System.Collections;

/// <summary>
/// The main menu: play, random, ranking, rate, more games, settings and reset.
/// </summary>
public class MainMenuScene : BasicUI {

	public GameObject rateButton;

	public override void UpdateSize() {
		transform.localScale = new Vector3(GlobalState.MinRatio, GlobalState.MinRatio, 1);

		// The rate button goes away for good once the player has rated
		rateButton.SetActive(FindObjectOfType<Player>().rateMode != RateMode.Rated);
	}

	/// <summary>
	/// From the beginning the menu grows in from 80% size; otherwise it shows at once.
	/// </summary>
	public void PlayEnterAnimation(bool inanimateFromBeginning) {
		if (!inanimateFromBeginning) {
			return;
		}

		float minRatio = GlobalState.MinRatio;
		transform.localScale = new Vector3(minRatio * 0.8f, minRatio * 0.8f, 1);

		Hashtable hashtable = new Hashtable();
		hashtable.Add("scale", new Vector3(minRatio, minRatio, 1));
		hashtable.Add("time", 0.3f);
		hashtable.Add("looptype", iTween.LoopType.none);
		hashtable.Add("easeType", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(gameObject, hashtable);
	}

	// Functions to be invoked from buttons
	public void OnPlayButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().GoToGamePlayScene(1);
	}

	public void OnRandomButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().GoToGamePlayScene(2);
	}

	/// <summary>
	/// The leaderboard needs a login first; an empty uid means not logged in yet.
	/// </summary>
	public void OnRankingButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		if (FindObjectOfType<Player>().facebookUid == string.Empty) {
			FindObjectOfType<AppDirector>().LogInFacebook();
		} else {
			FindObjectOfType<AppDirector>().GoToRankingScene();
		}
	}

	public void OnRateButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().OpenStarDialog();
	}

	public void OnMoreGamesButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().GoToOurGameRandomly();
	}

	public void OnSettingsButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().OpenSettingsDialog();
	}

	public void OnResetButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		FindObjectOfType<AppDirector>().OpenConfirmResetDialog();
	}
}
