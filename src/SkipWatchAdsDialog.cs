/*
 * Shows a dialog offering to skip the current level by watching an ad. Declining logs an analytics
 * event with the player's arcade level, reveal and bomb counts, gold and purchased value, then
 * closes the dialog. Accepting closes the dialog and calls GamePlayScene.WatchAdsToSkip. Both
 * handlers ignore presses while GlobalState.allowUserInput is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class SkipWatchAdsDialog : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		
	}

	public void OnNoButtonClicked() {

		if (GlobalState.allowUserInput == false) {
			return;
		}

		if (Analytics.enabled) {

			var analyticsEvent = "noWatchAdsToSkipLevel";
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
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
	}

	public void OnWatchAdsButtonClicked() {

		if (GlobalState.allowUserInput == false) {
			return;
		}
		
		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		// The dialog closes before WatchAdsToSkip is called, and no analytics event is sent on
		// this path.
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
		GameObject.FindObjectOfType<GamePlayScene>().WatchAdsToSkip();
	}
}
