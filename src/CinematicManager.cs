using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs one cutscene: sits on the object "Manager_" + n and holds the cutscene's steps in order.
/// The first step starts with the object; each step set with _suite hands on through WaitPause,
/// which launches the next one.
/// </summary>
public class CinematicManager : MonoBehaviour {

	public List<ActionCinematic> _actions = new List<ActionCinematic>();

	public int _numAction = -1;		// index of the current step, -1 before the start
	public bool _ended;				// every step has been launched

	void Start () {
		_numAction = -1;
		_ended = false;
		NextAction();
	}

	/// <summary>
	/// Started by the step that ends (StartCoroutine on the step's own script): waits pause seconds,
	/// then launches the next step. caller names that step in the log; log false keeps it quiet.
	/// </summary>
	public IEnumerator WaitPause (float pause, string caller, bool log = true) {
		if(log) {
			Debug.Log(name + ": step " + _numAction + " done (" + caller + ")");
		}

		if(pause > 0f) {
			yield return new WaitForSeconds(pause);
		}

		NextAction();
	}

	// Launches the step after the current one, if any is left.
	void NextAction () {
		if(_ended) {
			return;
		}

		_numAction++;

		if(_actions == null || _numAction >= _actions.Count) {
			_ended = true;
			return;
		}

		_actions[_numAction].Launch();
	}
}
