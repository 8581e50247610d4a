using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named on/off switches, set by cutscenes and polled by triggers. Static, so they outlive scenes.
/// </summary>
public class SwitchController : MonoBehaviour {

	public static Dictionary<string, bool> interrupteurs = new Dictionary<string, bool>();

	// Sets the switch, adding it if absent.
	public static void TurnSwitch (string key, bool value) {
		interrupteurs[key] = value;
	}

	// Removes the switch; nothing happens if it is absent.
	public static void RemoveSwitch (string key) {
		interrupteurs.Remove(key);
	}
}
