/*
 * Builds one clue row: a clue text next to a line of answer slots, one slot for each answer
 * character, and later reports on or changes those slots. InitWithClueAndAnswerString must run
 * first, because it fills answerSlots and the two width totals that every other method reads. A
 * left-side row puts the clue to the left of the slots. A right-side row moves the clue past the
 * end of the slot line. Callers read the revealed prefix and suffix strings, the slot list and the
 * left and right widths to check the row and lay it out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuestionNode : MonoBehaviour {

	public GameObject clueText;
	public GameObject answerGroupSlot;
	private bool _isRightSide;
	
	private string _answerString;
	public string answerString {
		get {
			return _answerString;
		}
	}
	private bool _isAnsweredCorrectly;
	public bool isAnsweredCorrectly {
		get {
			return _isAnsweredCorrectly;
		}
	}
	public bool isRightSide {
		get {
			return _isRightSide;
		}
	}

	private string questionString;
	private List<GameObject> answerSlots = new List<GameObject>();
	private float totalAnswerSlotWidth;
	private float totalQuestionWidth;

	/// <summary>
	/// Sets alignment and pivot so the clue grows away from the slots: a right-side clue is
	/// anchored at its left edge and a left-side clue at its right edge. The added space keeps a
	/// gap on the side that faces the slots.
	/// </summary>
	public void InitWithClueAndAnswerString(string inquestionString, string inanswerString, bool inisRightSide) {

		_answerString = inanswerString;
		_isRightSide = inisRightSide;

		if (_isRightSide) {
			questionString = " " + inquestionString;
			clueText.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
			clueText.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
		}
		else {
			questionString = inquestionString + " ";
			clueText.GetComponent<Text>().alignment = TextAnchor.MiddleRight;
			clueText.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
		}

		clueText.GetComponent<Text>().text = questionString;

		int fontSize = clueText.GetComponent<Text>().fontSize;
		FontStyle fontStyle = clueText.GetComponent<Text>().fontStyle;
		Font font = clueText.GetComponent<Text>().font;
		
		// Characters must be in the font texture before GetCharacterInfo returns real metrics. The
		// summed advance values give the clue's width in pixels.
		font.RequestCharactersInTexture(questionString, fontSize, fontStyle);

		CharacterInfo characterInfo = new CharacterInfo();

		char[] questionCharacters = questionString.ToCharArray();
		foreach (char character in questionCharacters) {
			font.GetCharacterInfo(character, out characterInfo, fontSize, fontStyle);
			// totalQuestionWidth is added to here and never reset, so it starts from whatever it
			// held before this call.
			totalQuestionWidth += characterInfo.advance;
		}

		char[] answerCharacters = _answerString.ToCharArray();
		for (int i = 0; i < answerCharacters.Length; i++) {
			
			string answerCharacter = answerCharacters[i].ToString();
			// Each slot is a fresh prefab instance parented without keeping world position, so
			// localPosition below is relative to answerGroupSlot.
			GameObject answerSlot = Instantiate(Resources.Load("Prefabs/AnswerSlot")) as GameObject;
			answerSlot.transform.SetParent(answerGroupSlot.transform, false);
			answerSlot.GetComponent<AnswerSlot>().InitWithAnswerCharacter(answerCharacter);
			// Slots are placed 118 units apart starting at 53; for example, index 2 sits at 53 +
			// 236 = 289.
			answerSlot.transform.localPosition = new Vector3(53 + (118 * i), 0, 0);

			answerSlots.Add(answerSlot);

			// New slots start reset and locked against presses.
			answerSlot.GetComponent<AnswerSlot>().ResetAll();
			answerSlot.GetComponent<AnswerSlot>().LockPress();

			// The last slot counts only 106, leaving out the 12-unit gap after it; three slots
			// give 118 + 118 + 106 = 342.
			if (i + 1 >= answerCharacters.Length) {
				totalAnswerSlotWidth += 106; // 118 - 12
			}
			else {
				totalAnswerSlotWidth += 118;
			}	
		}

		// A right-side clue is moved to x = totalAnswerSlotWidth, which puts it just after the
		// last slot.
		if (_isRightSide) {
			clueText.transform.localPosition = new Vector3(totalAnswerSlotWidth, clueText.transform.localPosition.y, clueText.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Fills each slot with its own character and marks it correct. The flag set at the end makes
	/// ResetAllAnswerSlotsIfNotCorrected return early from then on.
	/// </summary>
	public void AnsweredCorrectly() {

		for (int i = 0; i < answerSlots.Count; i++) {

			GameObject answerSlot = answerSlots[i];

			answerSlot.GetComponent<AnswerSlot>().EnterCharacter(answerSlot.GetComponent<AnswerSlot>().answerString);
			answerSlot.GetComponent<AnswerSlot>().EnterCorrectState();
		}

		_isAnsweredCorrectly = true;
	}

	/// <summary>
	/// Returns true for an empty slot list.
	/// </summary>
	public bool AreAllAnswerSlotsRevealed() {
		
		for (int i = 0; i < answerSlots.Count; i++) {

			GameObject answerSlot = answerSlots[i];

			if (answerSlot.GetComponent<AnswerSlot>().revealed == false) {
				return false;
			}
		}

		return true;
	}
	
	/// <summary>
	/// Joins revealed characters from the start and stops at the first unrevealed slot. For
	/// example, answer "ABCD" revealed yes, yes, no, yes gives "AB".
	/// </summary>
	public string RetrieveFrontRevealedString() {

		string preString = string.Empty;

		for (int i = 0; i < answerSlots.Count; i ++) {

			GameObject answerSlot = answerSlots[i];

			if (answerSlot.GetComponent<AnswerSlot>().revealed == false) {
				break;
			}

			preString += answerSlot.GetComponent<AnswerSlot>().answerString;
		}

		return preString;
	}

	/// <summary>
	/// Walks from the end and prepends, so order is kept; the same "ABCD" example gives "D".
	/// </summary>
	public string RetrieveBackRevealedString() {
		
		string postString = string.Empty;

		for (int i = answerSlots.Count - 1; i >= 0; i --) {

			GameObject answerSlot = answerSlots[i];

			if (answerSlot.GetComponent<AnswerSlot>().revealed == false) {
				break;
			}

			postString = answerSlot.GetComponent<AnswerSlot>().answerString + postString;
		}

		return postString;
	}

	/// <summary>
	/// Appends to the caller's list rather than replacing it, so slots from several nodes can be
	/// gathered into one list.
	/// </summary>
	public void RetrieveAnswerSlots(List<GameObject> outerAnswerSlots) {

		for (int i = 0; i < answerSlots.Count; i++) {
			outerAnswerSlots.Add(answerSlots[i]);
		}
	}

	public void ResetAllAnswerSlotsIfNotCorrected() {

		if (_isAnsweredCorrectly) {
			return;
		}

		for (int i = 0; i < answerSlots.Count; i++) {
			
			GameObject answerSlot = answerSlots[i];
			AnswerSlot answerSlotComponent = answerSlot.GetComponent<AnswerSlot>();
			
			answerSlotComponent.ResetAll();
		}
	}

	/// <summary>
	/// Only a left-side row has width left of its origin, and that width is the clue alone. A
	/// right-side row puts everything to the right, which is why GetRightWidth then adds the clue
	/// width to the slot total.
	/// </summary>
	public float GetLeftWidth() {

		if (isRightSide) {
			return 0;
		}

		return totalQuestionWidth;
	}

	public float GetRightWidth() {
		
		if (isRightSide) {
			return totalAnswerSlotWidth + totalQuestionWidth;
		}
		
		return totalAnswerSlotWidth;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
