using UnityEngine;

/// <summary>
/// Removes a one-shot particle effect once it has finished playing.
/// </summary>
public class ParticleSystemAutoDestroy : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if (!GetComponent<ParticleSystem>().IsAlive()) {
			Destroy(gameObject);
		}
	}
}
