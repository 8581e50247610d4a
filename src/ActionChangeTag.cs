/*
 * Cutscene action that sets a target's tag and optionally resumes the cutscene manager.
 */
using UnityEngine;

public class ActionChangeTag : MonoBehaviour {

	/// <summary>
	/// This method is private, yet the nested data class can call it, because nested types can
	/// access the outer type's private members.
	/// </summary>
	private void ChangingTag (GameObject cible, int numCutscene, string newTag, bool suite = false, float pause = 0f) {
		cible.tag = newTag;

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene.ToString()).GetComponent<CinematicManager>().WaitPause(pause, "change tag"));
		}
	}

	[System.Serializable]
	public class ActionChangeTagData : ActionCinematic {
		
		public string _newTag;
		
		public ActionChangeTagData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}
		
		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionChangeTag>().ChangingTag(_cible, _numCutscene, _newTag, _suite, _pause);
		}
		
	}
}
