/*
 * Cutscene action that sets the gravity scale of a target's Rigidbody2D, with the target given
 * directly or by name.
 */
using UnityEngine;

public class ActionChangeGravity : MonoBehaviour {

	private GameObject _cible;
	private float _gravity;

	public void ChangeGravity (int numCutscene, GameObject cible = null, string nameCible = "", float gravity = 0, bool suite = false, float pause = 0f) {

		// The name is used only when no reference is given. The object must then be active under
		// that name, since GameObject.Find only finds active objects.
		if (cible == null) {
			cible = GameObject.Find(nameCible);
		}

		// A gravity of 0, the default, leaves the body unaffected by gravity.
		cible.GetComponent<Rigidbody2D>().gravityScale = gravity;

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "changegravity"));
		}
	}

	[System.Serializable]
	public class ChangeGravityData : ActionCinematic {

		public float _gravity;

		public ChangeGravityData (int numCutscene = 0): base (0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionChangeGravity>().ChangeGravity(_numCutscene, _cible, _nameCible, _gravity, _suite, _pause);
		}

	}
}
