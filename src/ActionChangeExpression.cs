/*
 * Cutscene action that sets a character's expression and dialog state through Animators on the
 * target's child transforms. It is driven by the serializable data's Launch.
 */
using UnityEngine;

public class ActionChangeExpression : MonoBehaviour {

	private GameObject _cible;
	private int _numExp;

	public void ChangeExpression (int numCutscene, GameObject cible, int numExp, bool suite=false, float pause = 0f) {
		_cible = cible;
		_numExp = numExp;

		// GetComponentsInChildren lists the target itself first, then its descendants depth-first.
		// The last element is therefore the final transform in that order, and its Animator
		// receives the Expression integer.
		cible.GetComponentsInChildren<Transform>()[cible.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetInteger("Expression", numExp);

		// Expression 0 clears IsDialog on the first child's Animator (index 1, after the target
		// itself), and any other value sets it. For example, numExp 3 sets IsDialog true.
		if(numExp == 0) {
			cible.GetComponentsInChildren<Transform>()[1].gameObject.GetComponent<Animator>().SetBool("IsDialog", false);
		}
		else {
			cible.GetComponentsInChildren<Transform>()[1].gameObject.GetComponent<Animator>().SetBool("IsDialog", true);
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene.ToString()).GetComponent<CinematicManager>().WaitPause(pause, "Change Expression"));
		}
	}

	[System.Serializable]
	public class ActionChangeExpressionData : ActionCinematic {

		public int _numExp;

		public ActionChangeExpressionData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionChangeExpression>().ChangeExpression(_numCutscene, _cible, _numExp, _suite, _pause);
		}

	}
}
