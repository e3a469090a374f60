/*
 * Alternates two objects on a timer, starting with blinker0 shown and blinker1 hidden.
 */
using UnityEngine;

public class BasicBlinker : MonoBehaviour {

	public GameObject blinker0;
	public GameObject blinker1;

	private long lastTimeBlink = 0;

	// Use this for initialization
	void Start () {
		blinker0.SetActive(true);
		blinker1.SetActive(false);
		var epoch = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		lastTimeBlink = (long)(System.DateTime.UtcNow - epoch).TotalMilliseconds;
	}
	
	// Update is called once per frame
	void Update () {
		var epoch = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		long currentTime = (long)(System.DateTime.UtcNow - epoch).TotalMilliseconds;
		// Compares wall-clock UTC milliseconds rather than frame time, so the swap ignores
		// Time.timeScale and happens on the first frame after 400 ms.
		if (currentTime - lastTimeBlink > 400) {
			blinker0.SetActive(!(blinker0.activeSelf));
			blinker1.SetActive(!(blinker1.activeSelf));
			lastTimeBlink = currentTime;
		}
	}
}
