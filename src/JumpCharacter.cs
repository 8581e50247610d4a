/*
 * Cutscene action that makes a character jump. The player jumps through its character controller,
 * and other listed characters through a plain upward force.
 */
using UnityEngine;

public class JumpCharacter : MonoBehaviour {

	private float _jumpForce;
	private GameObject _cible;

	public void Jump (int numCutscene, GameObject cible = null, float jumpForce=0, bool suite = false, float pause = 0f) {
		_cible = cible;
		_jumpForce = jumpForce;

		// The target must not be null despite the default. Tags or names outside these checks get
		// no jump, but the follow-up still runs when suite is set.
		if(_cible.tag == "Player") {
			_cible.GetComponent<CharacterControllerScript>().Jump(_jumpForce);
		}
		else if ((_cible.tag == "Hoop") || (_cible.tag == "Babidabouwi") || (_cible.tag == "NPC") || (_cible.name == "Vilbel")) {
			// The force is applied once, straight up, with a size of jumpForce.
			_cible.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce));
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "Jump"));
		}
	}

	[System.Serializable]
	public class JumpCharacterData : ActionCinematic {

		public float _jumpForce;

		public JumpCharacterData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<JumpCharacter>().Jump(_numCutscene, _cible, _jumpForce, _suite, _pause);
		}

	}
}
