/*
 * Cutscene action that changes one part of a target's transform, chosen by an integer type, then
 * optionally resumes the cutscene manager.
 */
using UnityEngine;

public class ActionChangeTransform : MonoBehaviour {

	private int _type;
	private Vector3 _newVector;
	private GameObject _cible;

	public void ApplyNewTransform(GameObject cible, int typeTransform, Vector3 newTransform, bool suite = false, float pause = 0f, int numCutscene = 0) {
		// Type 0 sets local position, 1 rotates by the vector as Euler angles added to the current
		// rotation, and 2 sets local scale. Any other value changes nothing. For example, type 1
		// with (0,0,90) turns the target a further 90 degrees about z each time.
		switch(typeTransform) {

		case 0: 
			cible.transform.localPosition = newTransform;
			break;
		case 1:
			cible.transform.Rotate(newTransform);
			break;
		case 2:
			cible.transform.localScale = newTransform;
			break;
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene.ToString()).GetComponent<CinematicManager>().WaitPause(pause, "Change Transform"));
		}
	}

	[System.Serializable]
	public class ActionChangeTransformData : ActionCinematic { 

		public int _typeTransform;
		public Vector3 _newTransform;

		public ActionChangeTransformData(int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch() {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionChangeTransform>().ApplyNewTransform(_cible, _typeTransform, _newTransform, _suite, _pause, _numCutscene);
		}

	}
}
