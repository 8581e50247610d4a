using UnityEngine;

/// <summary>
/// The game's keys. Each flag is true only in the frame its key goes down.
/// </summary>
public class InputManager : MonoBehaviour {

	public static InputManager instance;

	public KeyCode _changeKeyCode = KeyCode.C;
	public KeyCode _jumpKeyCode = KeyCode.Space;
	public KeyCode _validateKeyCode = KeyCode.Return;
	public KeyCode _escapeKeyCode = KeyCode.Escape;

	// The turn key: one touch changes the hero's direction.
	public bool changeKey {
		get { return Input.GetKeyDown(_changeKeyCode); }
	}

	public bool jumpKey {
		get { return Input.GetKeyDown(_jumpKeyCode); }
	}

	public bool validateKey {
		get { return Input.GetKeyDown(_validateKeyCode); }
	}

	public bool escapeKey {
		get { return Input.GetKeyDown(_escapeKeyCode); }
	}

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}

	public bool keyPressed (KeyCode key) {
		return Input.GetKeyDown(key);
	}
}
