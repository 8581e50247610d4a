/*
 * Lets the carrier named vridniX pick up a creature by touch. The creature is parented under
 * _cibleRamassage, its colliders are switched off and its gravity is set to zero. CooldownRelease
 * later moves it under _cibleBase, and Escape frees the carrier and restores physics if the
 * creature was not deposited. _type 0 works with StagiaireScript and the _body colliders, and any
 * other value works with SpidiScript.
 */
using UnityEngine;
using System.Collections;

public class Ramassage : MonoBehaviour 
{
	public GameObject _cibleBase;
	public GameObject _cibleRamassage;
	public GameObject _body;

	public float _timeEscape;

	public int _type; ////0 = bidi // 1 = spidi

	private bool _isPicked;
	private bool _justPicked;
	public bool _changeAnim = true;

	private bool _canPick = true;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (_isPicked) 
		{
			// Resets the position every frame, so the creature stays at the pickup target's origin
			// while it is carried.
			transform.localPosition = new Vector3 (0,0,0);
			if (_justPicked) 
			{
				if (_changeAnim) 
				{
					// The last Transform in the hierarchy is expected to carry the Animator that
					// plays the caught pose.
					transform.GetComponentsInChildren<Transform> () [transform.GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Animator> ().SetBool ("Caught", true);
					if (_type != 0) {
						// Only non-zero types also flip the Animator on the first child.
						transform.GetComponentsInChildren<Transform> () [1].GetComponent<Animator> ().SetBool ("Reversed", true);
					}
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// A carrier already holding something cannot pick up, because GetIsPicking guards the
		// pickup.
		if (other.isTrigger && other.name == "vridniX" && _canPick && !other.GetComponent<CharacterControllerScript>().GetIsPicking()) 
		{
			other.GetComponent<CharacterControllerScript> ().SetIsPicking (true);
			if (_type == 0) {
				GetComponent<StagiaireScript> ().SetPickedUp (true);
				foreach (Collider2D collider in _body.GetComponents<Collider2D>()) {
					collider.enabled = false;
				}
			} else {
				GetComponent<SpidiScript> ().Launch (false);
			}
			_isPicked = true;
			// _canPick is set back to true only in Escape, so a creature that was deposited cannot
			// be picked up again.
			_canPick = false;
			GetComponent<Rigidbody2D> ().gravityScale = 0;
			foreach (Collider2D collider in GetComponents<Collider2D>()) {
				collider.enabled = false;
			}
			_justPicked = true;
			StartCoroutine (CooldownJustPicked ());
			_cibleRamassage.GetComponent<Collider2D> ().enabled = true;
			transform.parent = _cibleRamassage.transform;
			transform.localPosition = new Vector3 (0,0,0);
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0,0);
			// With _timeEscape at 0 no timers start, and the creature stays carried until
			// something else calls CooldownRelease.
			if (_timeEscape != 0) {
				StartCoroutine (CooldownRelease ());
				StartCoroutine (Escape (other.GetComponent<CharacterControllerScript> ()));
			}
		}
	}

	IEnumerator CooldownJustPicked()
	{
		yield return new WaitForSeconds (0.2f);
		_justPicked = false;
	}

	public IEnumerator CooldownRelease(int valueZ = 0)
	{
		yield return new WaitForSeconds (_timeEscape);
		// Waits _timeEscape both here and when PrisonZone starts this coroutine, so a deposit also
		// releases the creature only after that delay.
		transform.parent = _cibleBase.transform;
		_cibleRamassage.GetComponent<Collider2D> ().enabled = false;
		_isPicked = false;
		_justPicked = false;
		// Sets z to valueZ, which PrisonZone passes in and which defaults to 0.
		transform.position = new Vector3 (transform.position.x, transform.position.y, valueZ);
		yield return new WaitForSeconds (0.2f);
	}

	/// <summary>
	/// As CooldownRelease lets go of a creature that was not deposited meanwhile (PrisonZone turns
	/// its colliders back on), the carrier's hands are freed and the creature falls and collides
	/// again; 0.2 s later it can be picked again, on a new touch.
	/// </summary>
	IEnumerator Escape(CharacterControllerScript carrier)
	{
		yield return new WaitForSeconds (_timeEscape);
		// The first collider still being off shows that PrisonZone has not re-enabled it, so the
		// creature escaped rather than being deposited.
		if (!GetComponent<Collider2D> ().enabled) {
			carrier.SetIsPicking (false);
			GetComponent<Rigidbody2D> ().gravityScale = 1;
			foreach (Collider2D collider in GetComponents<Collider2D>()) {
				collider.enabled = true;
			}
			if (_type == 0) {
				foreach (Collider2D collider in _body.GetComponents<Collider2D>()) {
					collider.enabled = true;
				}
			}
			yield return new WaitForSeconds (0.2f);
			_canPick = true;
		}
	}
}
