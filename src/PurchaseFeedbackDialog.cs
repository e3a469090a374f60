/*
 * Fills the purchase-result dialog's title and description Text components from the amount of gold
 * earned, and its close button plays a sound and closes the dialog through the scene's AppDirector
 * unless GlobalState is blocking user input.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseFeedbackDialog : MonoBehaviour {
	public GameObject titleText;
	public GameObject descriptionText;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
    // Functions to be invoked from buttons
    public void OnCloseButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;
		
		GameObject.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1);
		GameObject.FindObjectOfType<AppDirector>().CloseDialog();
    }
	
	public void SetEarnedGold(int earnedGold)
	{
		// Zero or negative earned gold is shown as a failed purchase; for example 0 shows the
		// failure message, while 500 reports receiving 500 coins.
		if(earnedGold <= 0)
		{
			titleText.GetComponent<Text>().text = "Purchase failed";
			descriptionText.GetComponent<Text>().text = "Please check your Internet connection\n\nand try again later.";
		}
		else
		{
			titleText.GetComponent<Text>().text = "Purchase succeeded";
			descriptionText.GetComponent<Text>().text = "You received " + earnedGold + " coins.\n\nEnjoy your purchase \\(^o^";
		}
	}
}
