/*
 * Moves a boss head on two levels and fires paired beams at a target. The head's local position
 * hops among 16 points on a circle of radius _distance around its parent. Meanwhile the parent
 * travels between randomly picked waypoint objects. StartMove first slides the parent to waypoint
 * 0 and only then turns on the random wandering. Each shot cycle starts with the Shoot coroutine,
 * then runs in FixedUpdate: a prefire phase grows both prefire sprites while aiming at a frozen
 * target point, then a beam phase shows both beams and shrinks them to zero, and Shoot restarts
 * unless _once is set or the game has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Machine4Head : MonoBehaviour {

	/// <summary>
	/// Unit-circle directions at angles that are multiples of 30° or 45° (0, 30, 45, 60, 90, …),
	/// turned into local offsets in Start.
	/// </summary>
	private Vector2[] _pointsCloseMovement = new Vector2[16];

	private int _nextClosePoint;
	private int _nextLongPoint;

	public float _closeSpeed;
	public float _longSpeed;
	public float _distance;

	private bool _damaged;
	private bool _first;
	private bool _move;

	public float speed = 4.0F;

	public GameObject tir;
	public GameObject tir2;
	public GameObject prefire;
	public GameObject prefire2;
	public GameObject _originTir;
	public GameObject _originTir2;
	public GameObject _cibleTir;

	public float _tailleShot = 40f;
	public float _tailleShot2 = 40f;

	public float timeLoad = 0.1f;
	public float timeShoot = 0.01f;
	
	private float _newScaleX = 0.35f;
	private float _newScaleX2;

	private bool _cooldownScale;
	private bool _cooldownPrefire;

	private bool _dontstop;

	public bool _shootOK;
	public bool _stopShoot;
	public bool _once;

	private Vector3 _trajectoire;
	private Vector3 _trajectoire2;
	private Vector3 _cibleFixed;

	private Vector3[] _trajectoires = new Vector3[2];
	private Vector3[] _ciblesFixed = new Vector3[2];

	/// <summary>
	/// These three arrays work in pairs: entry i of _tirs, _prefires and _originsTir all belong to
	/// the same beam.
	/// </summary>
	public GameObject[] _tirs = new GameObject[2];
	public GameObject[] _prefires = new GameObject[2];
	public GameObject[] _originsTir = new GameObject[2];
	public GameObject[] _pointsLongMovement = new GameObject[16];

	private GameObject character;

	public GameObject _triggerFlip;
	public GameObject _triggerHurt;

	void Start () {
		_pointsCloseMovement[0]  = new Vector2(1f, 0f);
		_pointsCloseMovement[1]  = new Vector2(Mathf.Sqrt(3)/2, 0.5f);
		_pointsCloseMovement[2]  = new Vector2(Mathf.Sqrt(2)/2, Mathf.Sqrt(2)/2);
		_pointsCloseMovement[3]  = new Vector2(0.5f, Mathf.Sqrt(3)/2);
		_pointsCloseMovement[4]  = new Vector2(0f, 1f);
		_pointsCloseMovement[5]  = new Vector2(-0.5f, Mathf.Sqrt(3)/2);
		_pointsCloseMovement[6]  = new Vector2(-Mathf.Sqrt(2)/2, Mathf.Sqrt(2)/2);
		_pointsCloseMovement[7]  = new Vector2(-Mathf.Sqrt(3)/2, 0.5f);
		_pointsCloseMovement[8]  = new Vector2(-1f, 0f);
		_pointsCloseMovement[9]  = new Vector2(-Mathf.Sqrt(3)/2, -0.5f);
		_pointsCloseMovement[10] = new Vector2(-Mathf.Sqrt(2)/2, -Mathf.Sqrt(2)/2);
		_pointsCloseMovement[11] = new Vector2(-0.5f, -Mathf.Sqrt(3)/2);
		_pointsCloseMovement[12] = new Vector2(0f, -1f);
		_pointsCloseMovement[13] = new Vector2(0.5f, -Mathf.Sqrt(3)/2);
		_pointsCloseMovement[14] = new Vector2(Mathf.Sqrt(2)/2, -Mathf.Sqrt(2)/2);
		_pointsCloseMovement[15] = new Vector2(Mathf.Sqrt(3)/2, -0.5f);

		for (int i = 0; i < 16; i++) {
			// Scales each direction to the circle radius, e.g. _distance 0.5 turns point 0 into
			// (0.5, 0).
			_pointsCloseMovement[i] = _pointsCloseMovement[i] * _distance;
		}

		_nextClosePoint = Random.Range(0, 16);
		_nextLongPoint = Random.Range(0, _pointsLongMovement.Length);

		character = Bibliotheque.bibliotheque["character"];

		if (_shootOK) {
			StartCoroutine(Shoot(-1f));
		}

	}

	void FixedUpdate() {
		if (_first) {
			// Keeps the head's own z so that only x and y move, at 0.1 units per physics step.
			transform.parent.position = Vector3.MoveTowards(transform.parent.position, new Vector3(_pointsLongMovement[0].transform.position.x, _pointsLongMovement[0].transform.position.y, transform.position.z), 0.1f);
			// Compares as Vector2 so that the z difference is ignored; exact equality is reached
			// because MoveTowards lands on the target once it is within one step.
			if ((Vector2)transform.parent.position == (Vector2)_pointsLongMovement[0].transform.position) {
				_first = false;
				_move = true;
			}
		}
		if (!_damaged) {
			if (!_first && _move) {
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, _pointsCloseMovement[_nextClosePoint], _closeSpeed);
				if ((Vector2)transform.localPosition == _pointsCloseMovement[_nextClosePoint]) {
					// When a circle point is reached, a new one is picked at random and may repeat
					// the same index.
					_nextClosePoint = Random.Range(0, 16);
				}
				transform.parent.position = Vector3.MoveTowards(transform.parent.position, new Vector3(_pointsLongMovement[_nextLongPoint].transform.position.x, _pointsLongMovement[_nextLongPoint].transform.position.y, transform.position.z), _longSpeed);
				if ((Vector2)transform.parent.position == (Vector2)_pointsLongMovement[_nextLongPoint].transform.position) {
					_nextLongPoint = Random.Range(0, _pointsLongMovement.Length);
				}
			}
		}
		
		
		
		if (_shootOK) {
			if (_cooldownScale) {
				for (int i = 0; i < 2; ++i) {
					_tirs[i].transform.localScale = new Vector3(_newScaleX, _tailleShot2, 1f);
				}
				// Each step shrinks the beam width by timeShoot; from 0.35 with 0.01 that takes
				// about 35 steps.
				_newScaleX -= timeShoot;
				if (tir.transform.localScale.x < 0f) {
					for (int i = 0; i < 2; ++i) {
						_tirs[i].transform.localScale = new Vector3(0f, _tailleShot2, 1f);
						_prefires[i].transform.localScale = new Vector3(0f, _tailleShot, 1f);
						_tirs[i].GetComponent<SpriteRenderer>().enabled = false;
						_tirs[i].GetComponent<Collider2D>().enabled = false;
					}
					_cooldownScale = false;
					// Restores the starting width so the next cycle begins full.
					_newScaleX = 0.35f;
					if (!_once && !GameController.end) {
						StartCoroutine(Shoot(-1f));
					}
				}
			}
			if (!GameController.end) {
				if (_cooldownPrefire) {
					for (int i = 0; i < 2; ++i) {
						// Re-aims every step at _cibleFixed, which is frozen when the shot starts,
						// so the prefire follows the moving origin but not the moving target.
						_trajectoires[i] =  _cibleFixed - _originsTir[i].transform.position;
						RotateImage(_trajectoires[i], i);
						_prefires[i].transform.localScale = new Vector3(_newScaleX2, _tailleShot, 1f);
					}
					// Width grows by timeLoad per step; with 0.1 from 0 it passes 0.35 after four
					// steps.
					_newScaleX2 += timeLoad;
					if (prefire.transform.localScale.x > 0.35f) {
						for (int i = 0; i < 2; ++i) {
							_prefires[i].transform.localScale = new Vector3(0.35f, _tailleShot, 1f);
							_prefires[i].GetComponent<SpriteRenderer>().enabled = false;
							_tirs[i].GetComponent<SpriteRenderer>().enabled = true;
							_tirs[i].GetComponent<Collider2D>().enabled = true;
							// Places each beam where its prefire sits before the shrinking phase
							// starts.
							_tirs[i].transform.position = _prefires[i].transform.position;
						}
						_cooldownPrefire = false;
						_newScaleX2 = 0f;
						_cooldownScale = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// A value of -1 means the default 2-second wait; any other value is the wait in seconds.
	/// </summary>
	private IEnumerator Shoot(float value = -1f) {
		if (value != -1f) {
			yield return new WaitForSeconds(value);
		} else {
			yield return new WaitForSeconds(2f);
		}
		// Snapshots the target position, which stays fixed for this whole shot.
		_cibleFixed = _cibleTir.transform.position;
		for (int i = 0; i < 2; ++i) {
			_trajectoires[i] =  _cibleFixed - _originsTir[i].transform.position;
			RotateImage(_trajectoires[i], i);
			_tirs[i].transform.localScale = new Vector3(0.35f, _tailleShot2, 1f);
			_prefires[i].GetComponent<SpriteRenderer>().enabled = true;
		}
		_cooldownPrefire = true;
	}

	/// <summary>
	/// Sets the origin's z rotation to the direction's angle, matching atan2(y, x) in degrees:
	/// (1,0) gives 0, (0,1) gives 90, (-1,0) gives 180 and (0,-1) gives -90.
	/// </summary>
	private void RotateImage(Vector2 velocity, int i) {
		float diffX;
		float diffY = velocity.y;
		diffX = velocity.x;
		 // Resets the rotation first so that the Rotate calls below act as absolute angles.
		 _originsTir[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
		 float PosY = Mathf.Abs(diffY);
		 float PosX = Mathf.Abs(diffX);
		 float longeurHyp = Mathf.Sqrt(Mathf.Pow(PosY, 2) + Mathf.Pow(PosX, 2));
		 float angle = Mathf.Rad2Deg*(Mathf.Asin(PosX / longeurHyp));
		 
		 if (diffX < 0 && diffY >=0) {
		 	_originsTir[i].transform.Rotate(new Vector3(0, 0, 90+angle));
		 }
		 
		 if (diffX >= 0 && diffY >=0) {
		 	_originsTir[i].transform.Rotate(new Vector3(0, 0, 90-angle));

		 }
		 
		 if (diffX < 0 && diffY <0) {
		 	_originsTir[i].transform.Rotate(new Vector3(0, 0, -90-angle));
		 }
		 
		 if (diffX >= 0 && diffY <0) {
		 	_originsTir[i].transform.Rotate(new Vector3(0, 0, -90+angle));
		 }

	}

	/// <summary>
	/// Starts the approach to waypoint 0 and the first shot, and activates the flip and hurt
	/// triggers.
	/// </summary>
	public void StartMove() {
		_first = true;
		_shootOK = true;
		transform.parent.localRotation = new Quaternion();
		_triggerFlip.SetActive(true);
		_triggerHurt.SetActive(true);
		StartCoroutine(Shoot(-1f));
	}

	/// <summary>
	/// Mirrors the head and re-snapshots the target, so prefire aiming follows the target's new
	/// position.
	/// </summary>
	public void Flip() {
		var scale = transform.localScale;
		scale.x *= -1;
		transform.localScale = scale;

		_cibleFixed = _cibleTir.transform.position;
	}

}
