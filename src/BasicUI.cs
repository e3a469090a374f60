using UnityEngine;

/// <summary>
/// Base class for scenes. AppDirector calls UpdateSize after every resize.
/// </summary>
public class BasicUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public virtual void UpdateSize() {
		
	}
}
