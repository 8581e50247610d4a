/*
 * Cutscene action that calls BarreCSScript's GoAppear or GoDisappear. It is launched from its
 * serializable data through the component stored under "cinematicScripts".
 */
using UnityEngine;

public class ActionBarreCS : MonoBehaviour {

	public void ApparitionBarre (int numCutscene = 0, bool apparition =false, bool suite = false, float pause = 0f) {
		if(apparition) {
			BarreCSScript.GoAppear();
		}
		else {
			BarreCSScript.GoDisappear();
		}

		// When suite is set, the object named "Manager_" plus the cutscene number supplies a
		// WaitPause coroutine, which runs on this component with the pause and a label.
		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "actionBarre"));
		}
	}

	void Update () {
	
	}

	[System.Serializable]
	public class ActionBarreCSData : ActionCinematic {

		public bool _apparition;

		public ActionBarreCSData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionBarreCS>().ApparitionBarre(_numCutscene, _apparition, _suite, _pause);
		}

	}
}
