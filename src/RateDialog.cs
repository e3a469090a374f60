/*
 * Shows a dialog asking the player to rate the game. Each handler ignores presses while
 * GlobalState.allowUserInput is false. When analytics is enabled, each handler also logs a custom
 * event with the player's arcade level, reveal and bomb counts, gold and purchased value. Each
 * then plays a sound, saves a rate mode and closes the dialog. The no and rate handlers both save
 * Rated, and remind saves Remind. Rate then opens the app's store page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class RateDialog : MonoBehaviour {
	
	public GameObject descriptionText;
	public GameObject buttonText;

	private bool alreadyClicked;

	// Use this for initialization
	void Start () {

		// The button label and message are set at run time, replacing whatever text the prefab
		// held.
		buttonText.GetComponent<Text>().text = "Rate now";
		GetComponentInChildren<PressHandler>().BeRateButton();

		descriptionText.GetComponent<Text>().text = "If you like " + GameConfig.GameName + ", please rate it 5 stars \\(^o^";
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void OnNoButtonClicked() {

		if (GlobalState.allowUserInput == false) {
			return;
		}

		if (Analytics.enabled) {

			var analyticsEvent = "RateDialogNoRate";
			var options = new System.Collections.Generic.Dictionary<string, object>
			{
				{"currentLevel", GameObject.FindObjectOfType<Player>().currentArcadeLevel},
				{"currentReveal", GameObject.FindObjectOfType<Player>().currentArcadeRevealCount},
				{"currentBomb", GameObject.FindObjectOfType<Player>().currentArcadeBombCount},
				{"remainingGold", GameObject.FindObjectOfType<Player>().gold},
				{"purchasedGold", GameObject.FindObjectOfType<Player>().purchased}
			};
			
			Analytics.CustomEvent(analyticsEvent, options);
		}

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		GameObject.FindObjectOfType<Player>().SaveRateMode(RateMode.Rated);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
	}

	public void OnRateButtonClicked() {

		if (GlobalState.allowUserInput == false) {
			return;
		}

		// Stops a second store launch if rate is pressed again.
		if (alreadyClicked) {
			return;
		}

		if (Analytics.enabled) {

			var analyticsEvent = "RateDialogRate";
			var options = new System.Collections.Generic.Dictionary<string, object>
			{
				{"currentLevel", GameObject.FindObjectOfType<Player>().currentArcadeLevel},
				{"currentReveal", GameObject.FindObjectOfType<Player>().currentArcadeRevealCount},
				{"currentBomb", GameObject.FindObjectOfType<Player>().currentArcadeBombCount},
				{"remainingGold", GameObject.FindObjectOfType<Player>().gold},
				{"purchasedGold", GameObject.FindObjectOfType<Player>().purchased}
			};
			
			Analytics.CustomEvent(analyticsEvent, options);
		}


		alreadyClicked = true;
		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		GameObject.FindObjectOfType<Player>().SaveRateMode(RateMode.Rated);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
		
		// Bundle identifiers containing "amazon" open the Amazon Appstore scheme, and all others
		// open the Google Play market scheme, both keyed by the same identifier.
		if (Application.identifier.Contains("amazon")) {
			Application.OpenURL ("amzn://apps/android?p=" + Application.identifier);
		}
		else {
			Application.OpenURL ("market://details?id=" + Application.identifier);
		}
	}

	public void OnRemindButtonClicked() {

		if (GlobalState.allowUserInput == false) {
			return;
		}

		if (Analytics.enabled) {

			var analyticsEvent = "RateDialogRemind";
			var options = new System.Collections.Generic.Dictionary<string, object>
			{
				{"currentLevel", GameObject.FindObjectOfType<Player>().currentArcadeLevel},
				{"currentReveal", GameObject.FindObjectOfType<Player>().currentArcadeRevealCount},
				{"currentBomb", GameObject.FindObjectOfType<Player>().currentArcadeBombCount},
				{"remainingGold", GameObject.FindObjectOfType<Player>().gold},
				{"purchasedGold", GameObject.FindObjectOfType<Player>().purchased}
			};
			
			Analytics.CustomEvent(analyticsEvent, options);
		}

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		// This is the only handler here that saves Remind instead of Rated.
		GameObject.FindObjectOfType<Player>().SaveRateMode(RateMode.Remind);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
	}
}
