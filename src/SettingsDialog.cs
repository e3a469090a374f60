/*
 * Shows a settings dialog with a sound toggle and the version text. The mute choice is kept in
 * PlayerPrefs under "mute" and applied through the global AudioListener volume. Start shows the
 * off button when the stored value is 1 and the on button for any other value, including when
 * nothing is stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsDialog : BasicUI {

	public GameObject onButton;
	public GameObject offButton;
	public GameObject versionText;
	public GameObject copyrightText;

	// Use this for initialization
	void Awake () {
	}

	// Use this for initialization
	void Start () {

		if (PlayerPrefs.GetInt ("mute") == 1) {
			offButton.SetActive(true);
			onButton.SetActive(false);
		}
		else {
			offButton.SetActive(false);
			onButton.SetActive(true);
		}

		versionText.GetComponent<Text>().text = "Version: " + GameConfig.VersionString;
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Pressing the on button mutes: it swaps to the off button, stores 1 and sets the volume to 0.
	/// Save writes the value to disk at once.
	/// </summary>
	public void OnSoundOnButtonPressed() {
		offButton.SetActive(true);
		onButton.SetActive(false);

		PlayerPrefs.SetInt("mute", 1);
		PlayerPrefs.Save();

		AudioListener.volume = 0;
	}

	public void OnSoundOffButtonPressed() {
		offButton.SetActive(false);
		onButton.SetActive(true);

		PlayerPrefs.SetInt("mute", 0);
		PlayerPrefs.Save();

		// The volume is restored before the sound plays, so the sound can be heard.
		AudioListener.volume = 1;

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
	}

	/// <summary>
	/// Of the three handlers, only close checks allowUserInput.
	/// </summary>
	public void OnCloseButtonPressed() {

		if (GlobalState.allowUserInput == false) {
			return;
		}
		
		GameObject.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
	}

}
