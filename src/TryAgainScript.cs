using UnityEngine;
using System.Collections;

/// <summary>
/// Remembers that the hero has just died, so the reloaded level uses the quick fade.
/// </summary>
public class TryAgainScript : MonoBehaviour {

	public static TryAgainScript instance;

	public bool alreadyDead = false;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}

	// Run by the GameController, which dies with its scene: the flag is reset at once.
	public IEnumerator setDeadFalse () {
		alreadyDead = false;
		yield break;
	}
}
