/*
 * Asks the player to confirm spending coins on a booster chosen through SetBoosterType. On yes,
 * the dialog hides its description and buttons, shows a sync message, and calls
 * GamePlayScene.ConfirmUsingBooster with the stored type. It then polls the Player each second
 * until syncing stops. No and close just close the dialog. Every handler does nothing while
 * GlobalState.allowUserInput is false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ConfirmBoosterDialog : BasicUI {

    public GameObject titleText;
    public GameObject descriptionText;
    public GameObject closeButton;
    public GameObject syncingText;
    public GameObject yesButton;
    public GameObject noButton;

    /// <summary>
    /// Stays 0 until SetBoosterType is called, so pressing yes before that passes 0 on.
    /// </summary>
    int boosterType = 0;

	// Use this for initialization
	void Start () {
        syncingText.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void OnYesButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("place", 1f);

        descriptionText.SetActive(false);
        closeButton.SetActive(false);
        yesButton.SetActive(false);
        noButton.SetActive(false);
        syncingText.SetActive(true);

        Object.FindObjectOfType<GamePlayScene>().ConfirmUsingBooster(boosterType);

        // The coroutine runs to its first yield at once, so the sync state is read right after the
        // confirm call.
        StartCoroutine(WaitForUseBooster(Object.FindObjectOfType<Player>()));
    }

    IEnumerator WaitForUseBooster(Player player)
    {
        while (player.IsSyncing())
        {
            yield return new WaitForSeconds(1);
        }

        // On failure only the close button returns, beside a failure message. On success this
        // class changes nothing.
        if (player.GotSyncError())
        {
            closeButton.SetActive(true);
            syncingText.GetComponent<Text>().text = "Synchronization failed";
        }
    }

    public void OnNoButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<AppDirector>().PlaySfx("pull-back", 1f);
        Object.FindObjectOfType<AppDirector>().CloseDialog();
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

    /// <summary>
    /// Only types 1, 2 and 3 set the title and price text. Any other type keeps the stored number
    /// but leaves the old texts on screen. For type 2, a count of 4 gives "remove 4 wrong letters",
    /// while 1 or less gives the singular sentence.
    /// </summary>
    public void SetBoosterType(int inboosterType, int numberOfInvolvedCharacters)
    {
        boosterType = inboosterType;

        if ( boosterType == 1 )
        {
            titleText.GetComponent<Text>().text = "Reveal";
            descriptionText.GetComponent<Text>().text = "Do you want to reveal a correct letter for 60 coins?";
        }
        else if (boosterType == 2)
        {
            titleText.GetComponent<Text>().text = "Bomb";
            if (numberOfInvolvedCharacters > 1) 
            {
                descriptionText.GetComponent<Text>().text = "Do you want to remove " + numberOfInvolvedCharacters + " wrong letters for 80 coins?";
            }
            else
            {
                descriptionText.GetComponent<Text>().text = "Do you want to remove a wrong letter for 80 coins?";
            }
        }
        else if (boosterType == 3)
        {
            titleText.GetComponent<Text>().text = "Skip";
            descriptionText.GetComponent<Text>().text = "Do you want to skip this level for 200 coins?";
        }
    }
}
