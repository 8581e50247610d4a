/*
 * Cutscene action that shows or hides an object. The serializable data's Launch forwards its
 * fields to the component stored under "cinematicScripts", which applies the change.
 */
using UnityEngine;

public class ActionActivateObject : MonoBehaviour {

	private GameObject _cible;
	private bool _activate;

	void Update () {
	
	}

	public void ActivateObject (int numCutscene, GameObject cible = null, bool activate = false, bool suite = false, float pause = 0f) {

		// A null target skips the change, but the follow-up with the manager still runs when suite
		// is set.
		if (cible != null) {
			cible.SetActive(activate);
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "activate"));
		}
	}

	[System.Serializable]
	public class ActionActivateObjectData : ActionCinematic {

		public bool _activate;

		public ActionActivateObjectData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionActivateObject>().ActivateObject(_numCutscene, _cible, _activate, _suite, _pause);
		}

	}
}
