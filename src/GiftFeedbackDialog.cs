/*
 * Fills the dialog's title and message with the number of coins given. The close button plays a
 * sound and closes the dialog through AppDirector, and it does nothing while input is locked.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player how many free coins were just added.
/// </summary>
public class GiftFeedbackDialog : MonoBehaviour {

	public GameObject titleText;
	public GameObject descriptionText;

	public void OnCloseButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
	}

	public void SetEarnedGold(int inearnedGold) {
		titleText.GetComponent<Text>().text = "Free coins";
		descriptionText.GetComponent<Text>().text = "You received " + inearnedGold + " coins.\n\nEnjoy \\(^o^";
	}
}
