/*
 * Coin purchase dialog. Each buy button passes its index to AppDirector.BuyCoin, and the close
 * button closes the dialog. Both handlers do nothing while GlobalState.allowUserInput is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyCoinDialog : BasicUI {

    public GameObject channels;
    public GameObject adsNotion; 

	// Use this for initialization
	void Awake () {
	}

    void Start()
    {
        // The channels group is hidden at start, and nothing in this class shows it again.
        channels.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void OnBuyCoinButtonPressed(int buttonIndex)
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        Object.FindObjectOfType<AppDirector>().BuyCoin(buttonIndex);
    }

    public void OnCloseButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1f);
        Object.FindObjectOfType<AppDirector>().CloseDialog();
    }

    public override void UpdateSize()
    {
    }
}
