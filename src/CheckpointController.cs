/*
 * Keeps a single checkpoint record alive across scene loads: the first instance to wake becomes
 * the static one and later copies destroy themselves.
 */
using UnityEngine;

/// <summary>
/// The active checkpoint, kept across scene reloads.
/// </summary>
public class CheckpointController : MonoBehaviour {

	public static CheckpointController checkpointControl;

	public bool _checkpoint = false;
	public bool _deadCheckpoint = false;
	public int _numCheckpoint = 0;

	void Awake () {
		if (checkpointControl == null) {
			checkpointControl = this;
			DontDestroyOnLoad(gameObject);
		} else if (checkpointControl != this) {
			// A copy brought in by a reloaded scene is removed, so the checkpoint values set
			// before the reload are the ones that remain.
			Destroy(gameObject);
		}
	}
}
