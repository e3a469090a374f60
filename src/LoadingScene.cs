using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen wait screen with one line of text, and a login button shown after a failed login.
/// </summary>
public class LoadingScene : BasicUI {

	public GameObject loadingText;
	public GameObject loginButton;

	public void ShowTextString(string intextString) {
		loadingText.GetComponent<Text>().text = intextString;
		loginButton.SetActive(false);
	}

	public void ShowLoginButton() {
		loginButton.SetActive(true);
	}

	public void OnLoginButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		GameObject.FindObjectOfType<AppDirector>().LogInFacebook();
	}

	public override void UpdateSize() {
		// The screen-sized backdrop keeps the scenes behind from being touched while loading
		GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		Vector3 adaptiveScale = new Vector3(GlobalState.MinRatio, GlobalState.MinRatio, 1);
		loadingText.transform.localScale = adaptiveScale;
		loginButton.transform.localScale = adaptiveScale;
	}
}
