/*
 * Cutscene action that starts or stops a character's walk, with a speed of 0 meaning stop. The
 * target, given directly or by name, is matched by tag or name against each supported character
 * kind. The matching script is then told to move with a direction and speed, or to stand still.
 * The checks are independent ifs, so a target matching several, such as the Stagiaire tag that
 * appears twice, goes through each branch. Optionally it resumes the cutscene manager afterwards.
 */
using UnityEngine;
using System.Collections;

public class MoveCharacter : MonoBehaviour {

	private GameObject _cible;
	private float _speed;
	private int _sens;
	private bool _stopvridniX = false;

	/// <summary>
	/// sens is the direction, used as 1 or -1 in the flip checks, and speed defaults to 5.3.
	/// </summary>
	public void Move (GameObject cible = null, string nameCible = "", float speed=5.3f, int sens=1, bool suite = false, float pause = 0f, int numCutscene = 0) {
		if (cible == null) {
			cible = GameObject.Find(nameCible);
		}

		// Player and Vilbel share CharacterControllerScript. Stopping also ends a ceiling
		// attachment and zeroes horizontal motion over the next half second.
		if((cible.tag == "Player") || (cible.name == "Vilbel")) {
			if (speed != 0) {
				cible.GetComponent<CharacterControllerScript>().anim.SetBool("Depart", true);
				cible.GetComponent<CharacterControllerScript>().MoveCharacter(sens, speed, true);
			}
			else {
				if(cible.GetComponent<CharacterControllerScript>().GetIsAttach()) {
					cible.GetComponent<CharacterControllerScript>().CeilJump(false);
				}
				cible.GetComponent<CharacterControllerScript>().anim.SetBool("Depart", false);
				cible.GetComponent<CharacterControllerScript>().StopRun();

				StartCoroutine(StopVridniX(cible));
			}

			// The character flips when its current speedDirection is non-zero and differs from
			// sens, for example facing 1 with sens -1. A direction of 0 never flips.
			if((cible.GetComponent<CharacterControllerScript>().speedDirection != sens) && (cible.GetComponent<CharacterControllerScript>().speedDirection  != 0)) {
				cible.GetComponent<CharacterControllerScript>().Flip();
			}
		}

		if(cible.tag == "Hoop") {
			if (speed != 0) {
				cible.GetComponent<HoopScript>().setImmobile(false);
				cible.GetComponent<HoopScript>().anim.SetBool("Depart", true);
				cible.GetComponent<HoopScript>().Move(sens, speed);
			}
			else {
				cible.GetComponent<HoopScript>().setImmobile(true);
				cible.GetComponent<HoopScript>().anim.SetBool("Depart", false);
			}

			// The character flips when the sign of localScale x opposes sens, for example sens -1
			// with scale x 1. Scales other than exactly 1 or -1 never flip.
			if(((sens == -1) && (cible.transform.localScale.x == 1)) || ((sens == 1) && (cible.transform.localScale.x == -1))) {
				cible.GetComponent<HoopScript>().Flip(true);
			}
		}

		// Here, as for Cythotek, Babidabouwi and Rouxbot, Move is called even with speed 0, before
		// the immobile state is set.
		if(cible.tag == "Megamolon") {
			cible.GetComponent<MegamolonScript>().Move(sens, speed);

			if(speed != 0) {
				cible.GetComponent<MegamolonScript>().setImmobile(false);
				cible.GetComponent<MegamolonScript>().anim.SetBool("Depart", true);
			}
			else {
				cible.GetComponent<MegamolonScript>().setImmobile(true);
				cible.GetComponent<MegamolonScript>().anim.SetBool("Depart", false);
			}

			if(((sens == -1) && (cible.transform.localScale.x == 1)) || ((sens == 1) && (cible.transform.localScale.x == -1))) {
				cible.GetComponent<MegamolonScript>().Flip(true);
			}
		}

		if(cible.tag == "Cythotek") {
			cible.GetComponent<GardeMobile>().Move(sens, speed);
			if (speed != 0) {
				cible.GetComponent<GardeMobile>().setImmobile(false);
				cible.GetComponent<GardeMobile>().anim.SetBool("Depart", true);
			}
			else {
				cible.GetComponent<GardeMobile>().setImmobile(true);
				cible.GetComponent<GardeMobile>().anim.SetBool("Depart", false);
			}

			if(((sens == -1) && (cible.transform.localScale.x == 1)) || ((sens == 1) && (cible.transform.localScale.x == -1))) {
				cible.GetComponent<GardeMobile>().Flip(true);
			}
		}

		if (cible.tag == "Babidabouwi") {
			cible.GetComponent<BabidabouwiScript>().MoveCharacter (sens, speed);
			if(speed != 0) {
				cible.GetComponent<BabidabouwiScript> ().setImmobile (false);
				cible.GetComponent<BabidabouwiScript> ().anim.SetBool ("Depart", true);
			}
			else {
				cible.GetComponent<BabidabouwiScript> ().setImmobile (true);
				cible.GetComponent<BabidabouwiScript> ().anim.SetBool ("Depart", false);
			}
		}

		if(cible.tag == "Rouxbot") {
			cible.GetComponent<RouxbotScript>().Move(sens, speed);

			if (speed != 0) {
				cible.GetComponent<RouxbotScript>().setImmobile(false);
				cible.GetComponent<RouxbotScript>().anim.SetBool("Depart", true);
			}
			else {
				cible.GetComponent<RouxbotScript>().setImmobile(true);
				cible.GetComponent<RouxbotScript>().anim.SetBool("Depart", false);
			}
		}

        // Stagiaire only has its Depart flag set here; its velocity comes from the
        // simple-character branch below.
        if(cible.tag == "Stagiaire")
        {
            cible.GetComponent<AnimationSimple>().anim.SetBool("Depart", true);
        }

		//RACCOURIS DES BASHMANS ET AUTRE PNJ SIMPLE
		if ((cible.name == "Venn") || (cible.name == "Mayonez") || (cible.name == "Herayin") || (cible.tag == "Trogoglux") || (cible.name == "Beta") || (cible.name == "Spidi") || (cible.tag == "Stagiaire")) {
			cible.GetComponent<Rigidbody2D>().velocity = new Vector2(speed*sens, 0);
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "moveCharac"));
		}
	}

	/// <summary>
	/// Waits 0.25 s, then zeroes horizontal and angular velocity while keeping vertical velocity.
	/// The loop runs 100 times without yielding, so all its writes land in one frame. It then waits
	/// another 0.25 s and zeroes them again.
	/// </summary>
	IEnumerator StopVridniX (GameObject cible) {
		yield return new WaitForSeconds(0.25f);
		float i = 0;
		while(i < 50)
		{
			cible.GetComponent<Rigidbody2D>().velocity = new Vector2 (0, cible.GetComponent<Rigidbody2D>().velocity.y);
			cible.GetComponent<Rigidbody2D>().angularVelocity = 0;
			i += 0.5f;
		}
		yield return new WaitForSeconds(0.25f);
		cible.GetComponent<Rigidbody2D>().velocity = new Vector2 (0, cible.GetComponent<Rigidbody2D>().velocity.y);
		cible.GetComponent<Rigidbody2D>().angularVelocity = 0;
	}

	[System.Serializable]
	public class MoveCharacterData : ActionCinematic {

		public float _speed;
		public int _sens;

		public MoveCharacterData (int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}

		public override void Launch () {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<MoveCharacter>().Move(_cible, _nameCible, _speed, _sens, _suite, _pause, _numCutscene);
		}

	}
}
