using UnityEngine;

/// <summary>
/// Base of the cutscene steps (the nested ...Data classes of the Action* scripts). A step is plain
/// serialised data; the CinematicManager of cutscene _numCutscene launches the steps in order.
/// </summary>
[System.Serializable]
public abstract class ActionCinematic {

	public int _numCutscene;		// n in "Manager_" + n
	public GameObject _cible;		// target of the step
	public string _nameCible;		// target's name, used by some steps when _cible is null
	public bool _suite;				// hand on to the manager once the step is done
	public float _pause;			// seconds to wait before the next step

	public ActionCinematic (int numCutscene) {
		_numCutscene = numCutscene;
	}

	// Runs the step.
	public abstract void Launch ();
}
