/*
 * Confirms a reset of arcade progress. Yes plays a sound, closes the dialog and then calls
 * AppDirector.ResetArcadeProgress. No and close only close it, and every handler does nothing
 * while GlobalState.allowUserInput is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmResetDialog : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void OnCloseButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1f);
        Object.FindObjectOfType<AppDirector>().CloseDialog();
    }

    public void OnNoButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1f);
        Object.FindObjectOfType<AppDirector>().CloseDialog();
    }

    public void OnYesButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        // The dialog is closed before the reset is requested.
        Object.FindObjectOfType<AppDirector>().CloseDialog();
        Object.FindObjectOfType<AppDirector>().ResetArcadeProgress();
    }
}
