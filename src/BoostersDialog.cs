/*
 * Lets the player pick a hint booster and passes the choice to the scene's GamePlayScene.
 * InitWithHintInfos greys out boosters that cannot be used. Each button handler plays a sound and
 * calls UseBooster with a numeric booster type, and every handler does nothing while
 * GlobalState.allowUserInput is false. For every type except 1, the dialog hides its buttons,
 * shows a sync message and polls the Player once a second until syncing ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BoostersDialog : MonoBehaviour {

    public GameObject revealButton;
    public GameObject bombButton;
    public GameObject showPicture1Button;
    public GameObject showPicture2Button;
    public GameObject skipButton;
    public GameObject closeButton;

    public GameObject bombDescription;
    public GameObject syncText;
    public GameObject buttonsLayer;

	// Use this for initialization
	void Start () {
        // The sync text and the bomb and picture buttons start hidden, and InitWithHintInfos only
        // greys buttons out; it never shows them.
        syncText.SetActive(false);
        bombButton.SetActive(false);
        showPicture1Button.SetActive(false);
        showPicture2Button.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void InitWithHintInfos(int availableBombs, bool picture1CanBeShown, bool picture2CanBeShown)
    {
        // A count of zero or less greys the button out. Otherwise the label states the count: 3
        // gives "Remove 3 letters" and 1 gives "Remove a letter".
        if ( availableBombs <= 0 )
        {
            DisableButton(bombButton);
        }
        else 
        {
            if ( availableBombs > 1 )
                bombDescription.GetComponent<Text>().text = "Remove " + availableBombs + " letters";
            else
                bombDescription.GetComponent<Text>().text = "Remove a letter";
        }

        if ( !picture1CanBeShown )
        {
            DisableButton(showPicture1Button);
        }

        if ( !picture2CanBeShown )
        {
            DisableButton(showPicture2Button);
        }

    }

    /// <summary>
    /// Makes the button unclickable and fades it. Every Text keeps its color but gets the same low
    /// alpha, and every Image is reset to white at that alpha, which drops any tint it had.
    /// GetComponentsInChildren also returns components on the button object itself.
    /// </summary>
    void DisableButton(GameObject victimButton)
    {
        victimButton.GetComponent<Button>().interactable = false;

        Text[] texts = victimButton.GetComponentsInChildren<Text>();
        foreach (Text text in texts)
        {
            text.color = new Vector4(text.color.r, text.color.g, text.color.b, 0.2509804f);
        }

        Image[] images = victimButton.GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            image.color = new Vector4(1f, 1f, 1f, 0.2509804f);
        }
    }

    public void OnCloseButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1f);
        Object.FindObjectOfType<AppDirector>().CloseDialog();
    }

    void UseBooster(int boosterType)
    {
        // Type 1 is confirmed at once, without hiding the buttons or waiting for a sync result.
        if ( boosterType == 1 )
        {
            Object.FindObjectOfType<GamePlayScene>().ConfirmUsingBooster(boosterType);
        }
        else 
        {
            buttonsLayer.SetActive(false);
            syncText.SetActive(true);
            // With the close button hidden, the dialog has no way out until the wait below ends in
            // an error.
            closeButton.SetActive(false);

            Object.FindObjectOfType<GamePlayScene>().ConfirmUsingBooster(boosterType);
            // StartCoroutine runs the coroutine up to its first yield right away, so IsSyncing is
            // first read just after ConfirmUsingBooster returns.
            StartCoroutine(WaitForUseBooster(Object.FindObjectOfType<Player>()));
        }
    }

    IEnumerator WaitForUseBooster(Player player)
    {
        while (player.IsSyncing())
        {
            yield return new WaitForSeconds(1);
        }

        // Only a failure is handled here. The close button comes back and the message changes, but
        // the booster buttons stay hidden.
        if ( player.GotSyncError() )
        {
            closeButton.SetActive(true);
            syncText.GetComponent<Text>().text = "Synchronization failed";
        }
    }

    public void OnRevealButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        // Reveal sends type 1, and bomb, skip and the two picture buttons send 2, 3, 4 and 5.
        UseBooster(1);
    }

    public void OnBombButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        UseBooster(2);
    }

    public void OnShowPicture1ButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        UseBooster(4);
    }

    public void OnShowPicture2ButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        UseBooster(5);
    }

    public void OnSkipButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);
        UseBooster(3);
    }
}
