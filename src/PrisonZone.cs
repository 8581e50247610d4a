/*
 * Acts as the drop-off zone for the carrier named vridniX. On contact it restores the carried
 * creature's gravity, colliders and animation, frees the carrier and releases the creature through
 * Ramassage.CooldownRelease. It counts _nbStagiaires down, reveals one crack object per early
 * deposit, and activates _startCS when the count reaches zero.
 */
using UnityEngine;
using System.Collections;

public class PrisonZone : MonoBehaviour {

	private GameObject _stagiaire;
	private GameObject _body;

	public GameObject _startCS;

	public int _nbStagiaires;
	public GameObject[] _fissures;

	private int _nbStagiaireMax;

	// Use this for initialization
	void Start () 
	{
		// Keeps the starting count so DisplayFissure can turn the remaining count into a crack
		// index.
		_nbStagiaireMax = _nbStagiaires;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// The Transform at index 11 of the carrier's hierarchy is taken as the carried creature,
		// and it must not be the object named VisuelvridniX.
		if (other.isTrigger && other.name == "vridniX" && other.GetComponentsInChildren<Transform> ()[11].name != "VisuelvridniX") 
		{
			_stagiaire = other.GetComponentsInChildren<Transform>()[11].gameObject;
			_stagiaire.GetComponent<Rigidbody2D>().gravityScale = 1;
			_body = _stagiaire.GetComponentsInChildren<Transform>() [4].gameObject;
			_stagiaire.GetComponentsInChildren<Transform> () [_stagiaire.GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Animator> ().SetBool ("Caught", false);
			foreach (Collider2D collider in _stagiaire.GetComponents<Collider2D>()) {
				collider.enabled = true;
			}
			foreach (Collider2D collider in _body.GetComponents<Collider2D>()) {
				collider.enabled = true;
			}
			// The test runs before the decrement, so cracks appear only while more than two
			// remain.
			if (_nbStagiaires > 2) {
				StartCoroutine (DisplayFissure());
			}
			_nbStagiaires--;
			other.GetComponent<CharacterControllerScript> ().SetIsPicking (false);
			// Integer division makes _nbStagiaires/10 zero for counts 0 to 9, so the creature is
			// released at z = 1 in that range.
			StartCoroutine (_stagiaire.GetComponent<Ramassage> ().CooldownRelease (1-_nbStagiaires/10));
			if (_nbStagiaires == 0) {
				_startCS.SetActive (true);
			}
		}
	}

	IEnumerator DisplayFissure()
	{
		yield return new WaitForSeconds (0.2f);
		// This runs 0.2 s after the decrement, so with 5 at the start the first three deposits
		// show indices 1, 2 and 3.
		_fissures [_nbStagiaireMax - _nbStagiaires].SetActive (true);
	}
}
