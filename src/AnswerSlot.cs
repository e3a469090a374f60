/*
 * Drives one letter slot of an answer: it keeps the expected character, shows one of three child
 * visuals (empty, filled or selected for a hint), and tints the displayed text for the normal,
 * wrong or correct state. InitWithAnswerCharacter stores the answer and resets the visuals.
 * Presses go to GamePlayScene.PressAnswerSlot only while global input is allowed and the slot is
 * not locked, revealed or corrected. Revealing the answer or marking the slot correct blocks any
 * further presses.
 */
using UnityEngine.UI;
using UnityEngine;

public class AnswerSlot : MonoBehaviour
{
	string _answerString = string.Empty;
	public GameObject emptySlot;
	public GameObject filledSlot;
	public GameObject selectedSlot;
	public GameObject characterText;

	bool _revealed;
	bool _corrected;

	/// <summary>
	/// While true, both press handlers ignore input; the hint-mode methods and
	/// LockPress/UnlockPress switch it.
	/// </summary>
	bool lockingPress;

	public void LockPress()
	{
		lockingPress = true;
	}

	public void UnlockPress()
	{
		lockingPress = false;
	}

	public string answerString
	{
		get
		{
			return _answerString;
		}
	}

	public string characterString
	{
		get
		{
			// Reads the character currently shown, which can differ from answerString until the
			// slot is revealed.
			return characterText.GetComponent<Text>().text;
		}
	}

	public bool revealed
	{
		get
		{
			return _revealed;
		}
	}

	public bool corrected
	{
		get
		{
			return _corrected;
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void InitWithAnswerCharacter(string inanswerString)
	{
		_answerString = inanswerString;
		ResetAll();
	}

	/// <summary>
	/// Clears the text and the revealed flag and brings back the normal colour, but leaves the
	/// corrected flag as it was.
	/// </summary>
	public void ResetAll()
	{
		characterText.GetComponent<Text>().text = string.Empty;

		emptySlot.SetActive(true);
		filledSlot.SetActive(false);
		selectedSlot.SetActive(false);

		emptySlot.GetComponent<Button>().interactable = false;
		filledSlot.GetComponent<Button>().interactable = false;

		_revealed = false;

		EnterNormalState();
	}

	public void DeselectedForHint()
	{
		emptySlot.SetActive(true);
		filledSlot.SetActive(false);
		selectedSlot.SetActive(false);
	}

	public void SelectedForHint()
	{
		emptySlot.SetActive(false);
		filledSlot.SetActive(false);
		selectedSlot.SetActive(true);
	}

	/// <summary>
	/// Turns off clicks on the empty visual and locks presses; EnterSelectingHintMode does the
	/// opposite so that empty slots can be picked for a hint.
	/// </summary>
	public void LeaveSelectingHintMode()
	{
		emptySlot.GetComponent<Button>().interactable = false;

		if (!lockingPress)
		{
			lockingPress = true;
		}
	}

	public void EnterSelectingHintMode()
	{
		emptySlot.GetComponent<Button>().interactable = true;

		if (lockingPress)
		{
			lockingPress = false;
		}
	}

	public void EnterCharacter(string enteredCharacterString)
	{
		characterText.GetComponent<Text>().text = enteredCharacterString;

		emptySlot.SetActive(false);
		selectedSlot.SetActive(false);
		filledSlot.SetActive(true);

		// Only a filled slot has a clickable button, so a press here lets the scene take the
		// character back out.
		filledSlot.GetComponent<Button>().interactable = true;

	}


	public void RemoveCharacter()
	{
		characterText.GetComponent<Text>().text = string.Empty;

		emptySlot.SetActive(true);
		filledSlot.SetActive(false);
		selectedSlot.SetActive(false);

		filledSlot.GetComponent<Button>().interactable = false;
	}


	public void Reveal()
	{
		// Shows the stored answer and sets revealed, which makes both press handlers return early
		// from then on.
		characterText.GetComponent<Text>().text = _answerString;

		emptySlot.SetActive(false);
		filledSlot.SetActive(true);
		selectedSlot.SetActive(false);
		_revealed = true;
	}

	public void OnEmptyPressed()
	{
		if (!GlobalState.allowUserInput)
		{
			return;
		}

		// Checked after the global input gate, so either condition is enough to drop the press.
		if (lockingPress || revealed || corrected) return;

		GamePlayScene gamePlayScene = FindObjectOfType<GamePlayScene>();
		gamePlayScene.PressAnswerSlot(this, true);
	}


	public void OnButtonPressed()
	{
		if (!GlobalState.allowUserInput)
		{
			return;
		}

		if (lockingPress || revealed || corrected) return;

		GamePlayScene gamePlayScene = FindObjectOfType<GamePlayScene>();
		gamePlayScene.PressAnswerSlot(this, true);
	}

	public void EnterCorrectState()
	{
		Text text = characterText.GetComponent<Text>();
		text.color = new Vector4(1f, 1.0f, 1.0f, 1.0f);

		_corrected = true;
	}

	public void EnterWrongState()
	{
		Text text = characterText.GetComponent<Text>();
		// Each colour component is a 0–255 value divided by 255; for example, 243/255 gives about
		// 0.953.
		text.color = new Vector4((float)243 / 255, (float)103 / 255, (float)67 / 255, (float)255 / 255);
	}

	public void EnterNormalState()
	{
		Text text = characterText.GetComponent<Text>();
		text.color = new Vector4((float)34 / 255, (float)128 / 255, (float)75 / 255, (float)255 / 255);
	}

	public void WhitenText()
	{
		Text text = characterText.GetComponent<Text>();
		text.color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
	}
}
