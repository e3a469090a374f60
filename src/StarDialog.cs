/*
 * Shows a five-star rating dialog with an optional comment field. Each star has a yellow and a
 * dark object, and UpdateStarTo shows yellow for stars up to the chosen index and dark for the
 * rest. Choosing the fifth star from its dark state, or pressing rate, saves Rated and closes the
 * dialog. It also sets alreadyClicked, which blocks later star and rate presses. The fifth star
 * then opens the store page, while rate opens a mail draft only if a comment was typed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarDialog : MonoBehaviour {

	public GameObject starYellow1;
	public GameObject starYellow2;
	public GameObject starYellow3;
	public GameObject starYellow4;
	public GameObject starYellow5;
	public GameObject starDark1;
	public GameObject starDark2;
	public GameObject starDark3;
	public GameObject starDark4;
	public GameObject starDark5;
	public GameObject commentField;

	private bool alreadyClicked;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Close is not blocked by alreadyClicked.
	/// </summary>
	public void OnCloseButtonPressed() {

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
	}

	public void OnStarYellowButtonClicked(int starIndex) {

		if (alreadyClicked) {
			return;
		}

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);

		UpdateStarTo(starIndex);
	}

	public void OnStarDarkButtonClicked(int starIndex) {

		if (alreadyClicked) {
			return;
		}

		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);

		UpdateStarTo(starIndex);

		// Only the dark fifth star leads to rating; clicking a fifth star that is already yellow
		// just redraws.
		if (starIndex == 5) {

			ClickFive();
		}
	}

	private void ClickFive() {

		alreadyClicked = true;
		GameObject.FindObjectOfType<Player>().SaveRateMode(RateMode.Rated);
		
		GameObject.FindObjectOfType<AppDirector>().UpdateSizeIfMainMenuScene();
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
		
		if (Application.identifier.Contains("amazon")) {
			Application.OpenURL ("amzn://apps/android?p=" + Application.identifier);
		}
		else {
			Application.OpenURL ("market://details?id=" + Application.identifier);
		}
	}

	/// <summary>
	/// Index 3 shows yellow for stars 1 to 3 and dark for 4 and 5. Index 0 or less shows all dark,
	/// and 5 or more shows all yellow.
	/// </summary>
	private void UpdateStarTo(int destStarIndex) {

		starYellow1.SetActive(destStarIndex >= 1);
		starYellow2.SetActive(destStarIndex >= 2);
		starYellow3.SetActive(destStarIndex >= 3);
		starYellow4.SetActive(destStarIndex >= 4);
		starYellow5.SetActive(destStarIndex >= 5);
		
		starDark1.SetActive(destStarIndex < 1);
		starDark2.SetActive(destStarIndex < 2);
		starDark3.SetActive(destStarIndex < 3);
		starDark4.SetActive(destStarIndex < 4);
		starDark5.SetActive(destStarIndex < 5);
	}

	public void OnRateButtonClicked() {

		if (alreadyClicked) {
			return;
		}

		alreadyClicked = true;
		GameObject.FindObjectOfType<AppDirector>().PlaySfx("place", 1);
		GameObject.FindObjectOfType<Player>().SaveRateMode(RateMode.Rated);
		
		GameObject.FindObjectOfType<AppDirector>().UpdateSizeIfMainMenuScene();
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();

		// The subject and body are URL-escaped so spaces and symbols survive the mailto link. An
		// empty comment opens no mail at all.
		if (commentField.GetComponent<InputField>().text != string.Empty) {
			Application.OpenURL("mailto:support@studio.example?subject=" + WWW.EscapeURL("Rate " + GameConfig.GameName) + "&body=" + WWW.EscapeURL(commentField.GetComponent<InputField>().text));
		}
	}
}
