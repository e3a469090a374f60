/*
 * One letter tile in the puzzle. Presses go to GamePlayScene.PressCharacterButton unless
 * GlobalState.allowUserInput is false. The tile tracks whether its letter is in use and whether it
 * was bombed, and shows either its normal or its empty background to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterButton : MonoBehaviour {

    public GameObject characterText;
    public GameObject background;
    public GameObject backgroundEmpty;

    /// <summary>
    /// No method here clears _bombed, so a bombed tile stays empty through ResetAll and
    /// ReleaseCharacter.
    /// </summary>
    private bool _used;
    private bool _bombed;

    private string _characterString = "";


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    //Properties
    public bool used { get { return _used;  } }
    public bool bombed { get { return _bombed; } }
    public string characterString { get { return _characterString; } }

    public void InitWithCharacter(string incharacterString)
    {
        _characterString = incharacterString;
    }

    /// <summary>
    /// The label is filled from the stored character, so InitWithCharacter must run first or the
    /// text is empty.
    /// </summary>
    public void ResetAll ()
    {
        characterText.GetComponent<Text>().text = _characterString;
        background.SetActive(!_bombed);
        backgroundEmpty.SetActive(_bombed);

        _used = false;
    }

    public void UseCharacter ()
    {
        background.SetActive(false);
        backgroundEmpty.SetActive(true);

        _used = true;
    }

    public void ReleaseCharacter ()
    {
        background.SetActive(!_bombed);
        backgroundEmpty.SetActive(_bombed);

        _used = false;
    }

    public void Bomb ()
    {
        background.SetActive(false);
        backgroundEmpty.SetActive(true);

        _bombed = true;
    }

    public void OnButtonPressed()
    {
        if (!GlobalState.allowUserInput)
            return;

        Object.FindObjectOfType<GamePlayScene>().PressCharacterButton(this);
    }
}
