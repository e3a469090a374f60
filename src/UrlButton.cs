using UnityEngine;

/// <summary>
/// A button that opens the address given by SetUrl, such as a cleared answer's define search.
/// </summary>
public class UrlButton : MonoBehaviour {

	private string url = string.Empty;

	public void SetUrl(string inurl) {
		url = inurl;
	}

	public void OnButtonPressed() {

		if (!GlobalState.allowUserInput) {
			return;
		}

		if (url == string.Empty) {
			return;
		}

		Application.OpenURL(url);
	}
}
