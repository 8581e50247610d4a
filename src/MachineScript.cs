/*
 * Runs a multi-phase boss keyed on _state, which FixedUpdate checks every physics step. In state
 * 0, MoveJambe drives a stomp: the left leg rises to a marker, falls back at 0.2 and shakes the
 * camera. In state 1, Jump pushes the body; Land hides the middle leg, and CooldownKinematic then
 * freezes the body and calls StandUp, which raises it, shows the leg and jumps again. In state 2
 * the body charges until a wall raycast hits, then turns around; after DestroyEngine it moves to a
 * fixed point, parks in state -1 and activates _startCS. ChangeState advances to the next phase:
 * state 3 attacks with the head and spawns hearts, and state 4 removes the head.
 */
using UnityEngine;
using System.Collections;

public class MachineScript : MonoBehaviour {

	public GameObject[] _statesObjects;

	public int _state;
	public int _sens = -1;

	public GameObject _body;
	public GameObject _leftLeg;
	public GameObject _rightLeg;
	public GameObject _pointLeveJambe1;
	public GameObject _middleLeg;
	public GameObject _head;
	public LayerMask whatIsWall;
	RaycastHit2D hit;

	public GameObject _target;
	public GameObject[] _spawn;
	private GameObject coeur_prefab;
	private GameObject coeur_clone;

	/// <summary>
	/// Rest and raised positions of the left leg, read from the scene in Start.
	/// </summary>
	private Vector2 _posPointLJ1;
	private Vector2 _posPointBJ1;
	private Vector2 _tempPosPoint;

	private Vector3 _posDebout;

	private Vector3 _posLegHidden;
	private Vector3 _posLegShown;

	private bool _moveJambe1;
	private bool _jumping;
	private bool _standUp;
	private bool _hideMiddleLeg;

	private float _speedJambe;

	private bool _charge;
	private bool _engineDestroyed;

	public bool _vridniXIn;
	public bool _vridniXIn2;

	/// <summary>
	/// Current charge speed, raised by one unit per second every physics step while charging.
	/// </summary>
	private int _speedCharge;
	private int _compteurFlip;
	private int _stateTemp;

	private Vector3 _posFinMoteur;

	private bool _firstActive;
	public GameObject _startCS;
	public GameObject _trigger;

	private void Awake()
	{
		coeur_prefab = Resources.Load("Prefabs/Foes/Coeur") as GameObject;
	}

	void Start () {
		_posPointLJ1 = _pointLeveJambe1.transform.localPosition;
		_posPointBJ1 = _leftLeg.transform.localPosition;
		_tempPosPoint = new Vector2();

		// Fixed end point of the engine-destroyed run, in world coordinates.
		_posFinMoteur = new Vector3(8.05f, 1.51f, -4);

		_posLegHidden = new Vector3(-0.133f, -0.84f, 1);
		_posLegShown  = new Vector3(-0.133f, -1.84f, 1);

		coeur_clone = new GameObject();

		if (_state == 0) {
		}
		if (_state == 1) {
			StartCoroutine(WaitJump());
		}
		if (_state == 2) {
			DestroyEngine();
		}
		if (_state == 3) {
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			_head.GetComponent<Machine4Head>().StartMove();
			StartCoroutine(LaunchCoeurs());
		}
	}

	void FixedUpdate () {
		// Casts 0.2 units forward from a point 1.5 units ahead in the facing direction, against
		// whatIsWall; states 1 and 2 use the result to detect walls.
		hit = Physics2D.Raycast(new Vector2(transform.position.x + 1.5f * _sens, transform.position.y), new Vector2(_sens, 0), 0.2F, whatIsWall);
		if (_state == 0) {
			if (_moveJambe1) {
				// Keeps moving until the leg is within 0.05 of the target height, then snaps onto
				// it.
				if (_leftLeg.transform.localPosition.y < _tempPosPoint.y - 0.05f || _leftLeg.transform.localPosition.y > _tempPosPoint.y + 0.05f) {
					_leftLeg.transform.localPosition = Vector3.MoveTowards(_leftLeg.transform.localPosition, _tempPosPoint, _speedJambe);
				} else {
					_leftLeg.transform.localPosition = _tempPosPoint;
					// Reaching the raised point queues the fall back to rest at 0.2; reaching rest
					// ends the stomp.
					if (_tempPosPoint.y == _posPointLJ1.y) {
						MoveJambe(_posPointBJ1, 0.2f);
					} else {
						_moveJambe1 = false;
						Camera.main.GetComponent<CameraShake>().Shake(Camera.main.gameObject, 0.005f, 0.1f);
					}
				}
			}
		}

		if (_state == 1) {
			if (hit)
			{
				Flip();
			}
			if (_standUp) {
				// Raises the body and lowers the middle leg together at 0.2 per step until the
				// body is within 0.05 of the standing height.
				if (transform.localPosition.y < _posDebout.y - 0.05f || transform.localPosition.y > _posDebout.y + 0.05f) {
					transform.localPosition = Vector3.MoveTowards(transform.localPosition, _posDebout, 0.2F);
					_middleLeg.transform.localPosition = Vector3.MoveTowards(_middleLeg.transform.localPosition, _posLegShown, 0.2F);
				} else {
					_standUp = false;
					transform.localPosition = _posDebout;
					_middleLeg.transform.localPosition = _posLegShown;
					_middleLeg.GetComponent<PolygonCollider2D>().enabled = true;
					// Restores gravity and queues the next jump, which closes the jump loop.
					StartCoroutine(WaitJump());
					GetComponent<Rigidbody2D>().gravityScale = 1;
				}
			}

			if (_hideMiddleLeg) {
				// The hidden y (-0.84) lies inside this band, so moving from -1.84 at 0.25 per
				// step gives -1.59, -1.34, -1.09, -0.84, and the body then snaps and shakes the
				// camera.
				if (_middleLeg.transform.localPosition.y < -0.89f || _middleLeg.transform.localPosition.y > +0.79f) {
					_middleLeg.transform.localPosition = Vector3.MoveTowards(_middleLeg.transform.localPosition, _posLegHidden, 0.25F);
				} else {
					_middleLeg.transform.localPosition = _posLegHidden;
					Camera.main.GetComponent<CameraShake>().Shake(Camera.main.gameObject, 0.005f, 0.1f);
					_hideMiddleLeg = false;
				}
			}
		}
		if (_state == 2) {
			if (!_engineDestroyed) {
				if (_charge) {
					// Velocity grows each step: after 10 steps the charge runs at 10 units per
					// second in the facing direction.
					GetComponent<Rigidbody2D>().velocity = new Vector2(_speedCharge * _sens, 0);
					_speedCharge++;
				}
				if (hit)
				{
					if (_charge) {
						_charge = false;
						// Hitting the wall while _vridniXIn is set counts as crushing the
						// character.
						if (_vridniXIn) {
							KillvridniX();
						}
						Camera.main.GetComponent<CameraShake>().Shake(Camera.main.gameObject, 0.005f, 0.1f);
						_speedCharge = 0;
						StartCoroutine(TurnAround());
					}
				}
			} else {
				if (!_firstActive) {
					_firstActive = true;
					_trigger.SetActive(true);
				}
				transform.position = Vector3.MoveTowards(transform.position, _posFinMoteur, 0.04f);
				// Flips when the counter is 0, 8, 16 and so on, so the body alternates facing
				// every 8 steps on the way.
				if (_compteurFlip % 8 == 0) {
					Flip();
				}
				_compteurFlip++;
				if (transform.position == _posFinMoteur) {
					// Clears any mirroring left by the alternating flips.
					transform.localScale = new Vector3(1, 1, 1);
					// Parks the state at -1 so that none of these branches run again until
					// ChangeState.
					ChangeStateTemp();
					_startCS.SetActive(true);
				}
			}
		}
	}

	void Update () {
	}

	/// <summary>
	/// Reverses horizontal velocity, mirrors the sprite and negates _sens, so the raycast and the
	/// charge follow the new facing.
	/// </summary>
	public void Flip()
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(-GetComponent<Rigidbody2D>().velocity.x, GetComponent<Rigidbody2D>().velocity.y);
        var scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
        _sens *= -1;
    }

	private IEnumerator WaitJump() {
		yield return new WaitForSeconds(1);
		Jump();
	}

	/// <summary>
	/// Resumes from the saved state plus one. _stateTemp starts at 0, so a first call goes to state
	/// 1; after ChangeStateTemp parks state 2, the next call goes to 3.
	/// </summary>
	public void ChangeState() {
		_state = _stateTemp;
		_state++;
		switch (_state) {
			case(1):
				_statesObjects[0].SetActive(false);
				_statesObjects[1].SetActive(true);
				this.gameObject.layer = 15;
				GetComponent<PolygonCollider2D>().enabled = true;
				GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
				GetComponent<Rigidbody2D>().mass = 500;
				StartCoroutine(WaitJump());
				break;
			case(2):
			this.gameObject.layer = 0;
				Charge();
				break;
			case(3):
				GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
				_statesObjects[2].SetActive(false);
				_statesObjects[3].SetActive(true);
				_trigger.SetActive(false);
				_head.GetComponent<Machine4Head>().StartMove();
				StartCoroutine(LaunchCoeurs());
				break;
			case(4):
				Destroy(_head);
				GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
				GetComponent<Rigidbody2D>().mass = 7;
				GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
				break;
			case(5):
				break;
		}
	}

	public void Jump() {
		if (_state == 1) {
			GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
			// A large force is needed because state 1 sets the body mass to 500.
			GetComponent<Rigidbody2D>().AddForce(new Vector2(50000 * _sens, 250000));
			foreach (BoxCollider2D boxCollider in _middleLeg.GetComponents<BoxCollider2D>()) {
			    boxCollider.enabled = true;
			}
			// _jumping is set only after 0.1 s, which keeps it false during the take-off.
			StartCoroutine(CooldownJump());
			
		}
	}

	private IEnumerator CooldownJump() {
	    yield return new WaitForSeconds(0.1f);
	    _jumping = true; 
	}


	public void Land() {
		if (_state == 1) {
			_jumping = false;
			foreach (BoxCollider2D boxCollider in _middleLeg.GetComponents<BoxCollider2D>()) {
			    boxCollider.enabled = false;
			}
			_middleLeg.GetComponent<PolygonCollider2D>().enabled = false;
			_hideMiddleLeg = true;
			StartCoroutine(CooldownKinematic());
		}
	}

	public void StandUp() {
		if (_state == 1) {
			_standUp = true;
			_posDebout = new Vector3(transform.localPosition.x, transform.localPosition.y + 1.0F, -4);
		}
	}

	public void DestroyEngine() {
		_engineDestroyed = true;
	}

	/// <summary>
	/// Waits 0.2 s, stops and freezes the body, then stands up after another 0.1 s.
	/// </summary>
	private IEnumerator CooldownKinematic() {
	    yield return new WaitForSeconds (0.1f);
	    yield return new WaitForSeconds (0.1f);
	    this.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
	    this.GetComponent<Rigidbody2D>().gravityScale = 0;
	    this.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
	    yield return new WaitForSeconds (0.1f);
	    StandUp();
	}

	/// <summary>
	/// Starts a leg move; FixedUpdate does the movement only while _state is 0.
	/// </summary>
	public void MoveJambe(Vector2 vectorValue, float speedValue) {
		_speedJambe = speedValue;
		_tempPosPoint = vectorValue;
		_moveJambe1 = true;
	}

	private IEnumerator TurnAround() {
		yield return new WaitForSeconds(2);
		Flip();
		yield return new WaitForSeconds(1);
		Charge();
	}

	public void KillvridniX() {
		Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().setCharaIsDead(true);
		SoundScript.instance.PlaySound("end_failure");
	}

	/// <summary>
	/// Spawns one heart every 15 seconds for as long as the state stays 3; the loop ends on the
	/// first check after leaving it.
	/// </summary>
	private IEnumerator LaunchCoeurs() {
		yield return new WaitForSeconds(15);
		if (_state == 3) {
			// Random.Range with ints excludes 8, so spawn indices 0 to 7 are used and _spawn needs
			// at least eight entries.
			coeur_clone = Instantiate(coeur_prefab, _spawn[Random.Range(0,8)].transform.position, Quaternion.identity);
			coeur_clone.GetComponent<CoeurRouxbot>().SetTarget(_target);
			StartCoroutine(LaunchCoeurs());
		}
	}

	public void Charge() {
		_charge = true;
	}

	public Vector2 GetPosPointLJ1() {
		return _posPointLJ1;
	}

	public bool GetMoveJambe1() {
		return _moveJambe1;
	}

	public bool GetJumping() {
		return _jumping;
	}

	/// <summary>
	/// Saves the current state for ChangeState and sets -1, which matches no branch in FixedUpdate.
	/// </summary>
	public void ChangeStateTemp() {
		_stateTemp = _state;
		_state = -1;
	}

}
