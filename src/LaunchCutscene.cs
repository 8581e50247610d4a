using UnityEngine;

/// <summary>
/// On a Trogoglux: starts the cutscene tied to its death by activating the cutscene's object
/// (its "Manager_" + n, whose CinematicManager then runs the steps).
/// </summary>
public class LaunchCutscene : MonoBehaviour {

	public GameObject _startCS;

	public void LaunchCS () {
		_startCS.SetActive(true);
	}
}
