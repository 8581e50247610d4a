using UnityEngine;

public class ActionEnableControl : MonoBehaviour {

	/// <summary>
	/// Gives the controls back to the hero, whichever hero script it carries. With suite set,
	/// control then goes back to the manager.
	/// </summary>
	public void EnableControl (GameObject cible, int numCutscene, bool suite = false, float pause = 0f) {

		if (cible.GetComponent<CharacterControllerScript>() != null) {
			cible.GetComponent<CharacterControllerScript>().setControlOK(true);
		}
		if (cible.GetComponent<CharacterSecondScript>() != null) {
			cible.GetComponent<CharacterSecondScript>().setControlOK(true);
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "enableControl"));
		}
	}

	[System.Serializable]
	public class ActionEnableControlData : ActionCinematic {

		public ActionEnableControlData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			// Without a target, the hero is the one tagged "Player".
			GameObject cible = _cible != null ? _cible : GameObject.FindGameObjectWithTag("Player");
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionEnableControl>().EnableControl(cible, _numCutscene, _suite, _pause);
		}

	}
}
