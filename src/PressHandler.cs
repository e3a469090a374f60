/*
 * On pointer down, opens the game's Facebook fan page unless the handler is flagged as a rate
 * button, then invokes OnPress either way; BeRateButton sets that flag at runtime.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

public class PressHandler : MonoBehaviour, IPointerDownHandler
{
	[System.Serializable]
	public class ButtonPressEvent: UnityEvent
	{
	}

	public bool rateButton = false;
	public ButtonPressEvent OnPress = new ButtonPressEvent();

	public void OnPointerDown (PointerEventData eventData)
	{
		if (!rateButton) {
			Application.OpenURL ("https://www.facebook.com/" + GameConfig.FanPageId + "/");
		}
		OnPress.Invoke ();
	}

	public void BeRateButton ()
	{
		rateButton = true;
	}
}
