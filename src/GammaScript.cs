/*
 * Drives a flying foe that wanders on a circle around a parent anchor while the anchor moves
 * between long-range points. It periodically spawns doppelgangers at random spawn points, fades in
 * and out, and dies after losing its life points to an invincible player. Each physics step,
 * FixedUpdate runs the stun timer after a hit, the spawn cycle, and the movement and alpha fade.
 * The spawn cycle plays a warning particle, then SpawnDoppelganger and StartDoppelganger create
 * and activate the clone. SetVisible only chooses the fade direction; FixedUpdate does the fading
 * and enables the collider once fully opaque. At zero life points the foe informs the
 * TrogogluxController and removes itself after a second.
 */
using UnityEngine;
using System.Collections;

public class GammaScript : MonoBehaviour {
    /// <summary>
    /// While false, FixedUpdate does nothing and Start does not arm spawning.
    /// </summary>
    public bool _ready = true;
    public Transform _doppelgangersParent;
	/// <summary>
	/// Sixteen offsets on a circle of radius _distance around the parent, at 0, 30, 45 and 60
	/// degrees in each quadrant.
	/// </summary>
	private Vector2[] _pointsCloseMovement = new Vector2[16];
	private int _actualPoint;
	public Animator anim;
	public int _lifepoints;
	private bool _dead;
	
	private GameObject doppel_prefab;
	private GameObject doppel_clone;
	private bool _damaged;
	private bool _spawning;
	private bool _readyToSpawn;
	private float _timePresent;
	private float _timeDamage;
	/// <summary>
	/// Seconds since the spawn cycle was armed; frozen while stunned.
	/// </summary>
	private float _timeSpawn;
	private float _timeTempSpawn;
	/// <summary>
	/// Limits the warning particle to once per spawn cycle.
	/// </summary>
	private bool _first;

	public float _timeApparition = 0.5f;
	public float _timeDisparition = 1f;
	public float _timeMaxPresent;
	public float _timeMaxGone;
	public float _timeMaxVisible = 3;
	public float _timeBetweenSpawn;

	protected GameObject gameController;
	protected GameController gameControllerScript;
	protected SoundScript soundScript;



	//les portails
	public bool _portal;

	//cette partie pour les mouvements longs
	private int _nextClosePoint;
	private int _nextLongPoint;
	public float _closeSpeed;
	public float _longSpeed;
	public float _distance;
	public GameObject[] _pointsLongMovement;

	//ceci pour les apparitions
	public GameObject[] _pointsSpawn;
	public GameObject _particleSpawn;
	private int _nextSpawnPoint;



	//cette partie pour la transparence
	private bool _isVisible;
	private bool _isAppearing;
	private int _typeVisible;
	private float _timeVisible;
	/// <summary>
	/// Current alpha of the fade, changed by calculAjout each physics step.
	/// </summary>
	private float _alphaTemp;

	void Awake() {
		doppel_prefab = Resources.Load("Prefabs/Foes/Doppelganger") as GameObject;
	}

    // Use this for initialization
    void Start () {
		doppel_clone = new GameObject();

		// Animator of the last Transform in hierarchy order, which is the same sprite whose alpha
		// FixedUpdate fades.
		anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
		
		gameController = Bibliotheque.bibliotheque["gameController"];
		gameControllerScript = gameController.GetComponent<GameController>();
		soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();

		//cette partie là, on définit qui est quoi, une barbarie           MATHHHHHHHHHHHHHHHHH
		_pointsCloseMovement[0] = new Vector2(1, 0);
		_pointsCloseMovement[1] = new Vector2((Mathf.Sqrt(3))/2, 0.5f);
		_pointsCloseMovement[2] = new Vector2((Mathf.Sqrt(2))/2, (Mathf.Sqrt(2))/2);
		_pointsCloseMovement[3] = new Vector2(0.5f, (Mathf.Sqrt(3)) / 2);
		_pointsCloseMovement[4] = new Vector2(0, 1);
		_pointsCloseMovement[5] = new Vector2(-0.5f, (Mathf.Sqrt(3)) / 2);
		_pointsCloseMovement[6] = new Vector2(-(Mathf.Sqrt(2)) / 2, (Mathf.Sqrt(2)) / 2);
		_pointsCloseMovement[7] = new Vector2(-(Mathf.Sqrt(3)) / 2, 0.5f);
		_pointsCloseMovement[8] = new Vector2(-1, 0);
		_pointsCloseMovement[9] = new Vector2(-(Mathf.Sqrt(3)) / 2, -0.5f);
		_pointsCloseMovement[10] = new Vector2(-(Mathf.Sqrt(2)) / 2, -(Mathf.Sqrt(2)) / 2);
		_pointsCloseMovement[11] = new Vector2(-0.5f, -(Mathf.Sqrt(3)) / 2);
		_pointsCloseMovement[12] = new Vector2(0, -1);
		_pointsCloseMovement[13] = new Vector2(0.5f, -(Mathf.Sqrt(3)) / 2);
		_pointsCloseMovement[14] = new Vector2((Mathf.Sqrt(2)) / 2, -(Mathf.Sqrt(2)) / 2);
		_pointsCloseMovement[15]= new Vector2((Mathf.Sqrt(3)) / 2, -0.5f);
		// Scaling turns the unit directions into offsets; with _distance 2, point 1 becomes (1.73,
		// 1).
		for(int i = 0; i < 16; i++) {
			_pointsCloseMovement[i] *= _distance;
		}

		// The integer Random.Range excludes its upper bound, so these give 0 to 15 and any valid
		// long-point index.
		_nextClosePoint = Random.Range(0, 16);
		_nextLongPoint = Random.Range(0, _pointsLongMovement.Length);






		// The first doppelganger comes 4 s after Start, and its warning particle starts at 3.5 s.
		if(_ready)
			StartSpawn(4);

	}
	
	void FixedUpdate () {
		if(_ready && !_dead) {
			// The stun lasts 1.5 s of physics time, pauses while GameController.rotationNow is
			// set, and ends with a fade-out.
			if(_damaged && !_dead) {
				if(!GameController.rotationNow) {
					_timeDamage += Time.fixedDeltaTime;
				}
				if(_timeDamage > 1.5f) {
					_timeDamage = 0;
					anim.SetBool("Stunned", false);
					_damaged = false;
					SetVisible(false);
				}
			}


			if(_readyToSpawn) {
				if(!_damaged) {
					_timeSpawn += Time.fixedDeltaTime;
				}

				// Warning window: in the last 0.5 s before the interval ends, the spawning
				// animation and particle start once. With _timeBetweenSpawn at 4, this fires
				// between 3.5 and 4 s, and the doppelganger follows once past 4.
				if(_timeSpawn > _timeBetweenSpawn - 0.5f && _timeSpawn < _timeBetweenSpawn && !_first) {
					_spawning = true;
					anim.SetBool("Spawning", true);
					LaunchParticle();
					_first = true;
				}

				if(_timeSpawn > _timeBetweenSpawn) {
					// _readyToSpawn stays false until SpawnDoppelganger rearms it, so the timer
					// pauses during a spawn.
					_readyToSpawn = false;
					_timeSpawn = 0;
					StartCoroutine(SpawnDoppelganger());
				}
			}


			
			if(!_damaged && !_spawning && !_isAppearing) {
				// MoveTowards steps at most _closeSpeed per physics step, not per second. Reaching
				// the point exactly picks a new random one, which may be the same point.
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, _pointsCloseMovement[_nextClosePoint], _closeSpeed);
				if((Vector2)transform.localPosition == _pointsCloseMovement[_nextClosePoint]) {
					_nextClosePoint = Random.Range(0, 16);
				}



				// The parent carries the circling motion. Its target keeps this object's own z, so
				// only x and y change.
				transform.parent.position = Vector3.MoveTowards(transform.parent.position, new Vector3(_pointsLongMovement[_nextLongPoint].transform.position.x, _pointsLongMovement[_nextLongPoint].transform.position.y, transform.position.z), _longSpeed);
				if((Vector2)transform.parent.position == (Vector2)_pointsLongMovement[_nextLongPoint].transform.position) {
					_nextLongPoint = Random.Range(0, _pointsLongMovement.Length);
				}
			}

			if(_isVisible) {
				// Fade-in raises alpha by 0.02 / _timeApparition each step, for example 0.04 for
				// 0.5, which takes 25 steps. At full alpha the collider turns on and movement
				// resumes. After _timeMaxVisible + _timeApparition seconds the fade-out starts.
				if(_typeVisible == 1) {
					_timeVisible += Time.fixedDeltaTime;
					if(GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().color.a < 1) {
						_alphaTemp += calculAjout(_timeApparition);
						GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, _alphaTemp);
					}
					else {
						GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 1);
						GetComponent<PolygonCollider2D>().enabled = true;
						_isAppearing = false;
					}
					if(_timeVisible > _timeMaxVisible + _timeApparition) {
						SetVisible(false);
						_timeVisible = 0;
					}
				}
				else if(_typeVisible == -1) {
					// Fade-out works the same way using _timeDisparition; at zero alpha the foe is
					// fully hidden and _isVisible clears.
					if(GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().color.a > 0) {
						_alphaTemp -= calculAjout(_timeDisparition);
						GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, _alphaTemp);
					}
					else {
						GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0);
						_typeVisible = 0;
						_isVisible = false;
					}
				}
			}
			
		}
	}


	public void Update() {
	}




	/// <summary>
	/// Picks the spawn point that the next SpawnDoppelganger also uses, so the doppelganger appears
	/// where the particle played.
	/// </summary>
	public void LaunchParticle() {
		_nextSpawnPoint = Random.Range(0, _pointsSpawn.Length);
		_particleSpawn.transform.position = new Vector3(_pointsSpawn[_nextSpawnPoint].transform.position.x, _pointsSpawn[_nextSpawnPoint].transform.position.y, _particleSpawn.transform.position.z);
		_particleSpawn.GetComponent<ParticleSystem>().Play();
	}

	/// <summary>
	/// Arms the spawn cycle with a new interval in seconds and keeps the previous interval in
	/// _timeTempSpawn.
	/// </summary>
	public void StartSpawn(float timeSpawn) {
		_readyToSpawn = true;
		_timeTempSpawn = _timeBetweenSpawn;
		_timeBetweenSpawn = timeSpawn;
	}

	/// <summary>
	/// Creates the doppelganger under _doppelgangersParent with control off. After 0.4 s, when move
	/// is true, it starts the activation and rearms the spawn cycle; with move false the cycle
	/// stays disarmed.
	/// </summary>
	public IEnumerator SpawnDoppelganger(bool move = true) {
		//instantiate du doppelGangers entier
		doppel_clone = Instantiate(doppel_prefab, _pointsSpawn[_nextSpawnPoint].transform.position, new Quaternion());
		doppel_clone.transform.parent = _doppelgangersParent;
		doppel_clone.GetComponent<CharacterControllerScript>().controlOK = false;
		yield return new WaitForSeconds(.4f);
		if(move) {
			StartCoroutine(StartDoppelganger(move));
			_spawning = false;
			_readyToSpawn = true;
			_first = false;
		}
		
		
		
	}

	/// <summary>
	/// Half a second later, unless the clone is gone or already hit, it plays the spawn animation
	/// and makes the clone opaque. When move is true it also gives the clone one move and control.
	/// </summary>
	public IEnumerator StartDoppelganger(bool move) {
		yield return new WaitForSeconds(.5f);
		if(doppel_clone != null && !doppel_clone.GetComponent<DoppelgangerScript>().GetHit()) {
			doppel_clone.GetComponent<CharacterControllerScript>().anim.SetBool("Spawn", true);
			doppel_clone.GetComponent<DoppelgangerScript>().SetTransparent(false);
			if(move) {
				doppel_clone.GetComponent<CharacterControllerScript>().MoveOneTouch();
				doppel_clone.GetComponent<CharacterControllerScript>().controlOK = true;
			}
		}
	}



	/// <summary>
	/// Each call costs one life point and stuns for 1.5 s. At zero it lowers the
	/// TrogogluxController count and clears all projectiles when that count reaches zero. It then
	/// disables the colliders, runs the cutscene if present, and destroys the doppelganger parent
	/// with all its clones before KillTrog.
	/// </summary>
	public void TakeDamage() {
		anim.SetBool("Stunned", true);
		_lifepoints--;
		_damaged = true;
		anim.SetInteger("Lifepoints", _lifepoints);
		if(_lifepoints == 0) {
			GameObject.Find("TrogogluxController").GetComponent<TrogogluxController>().DecreaseNumber();
			if(GameObject.Find("TrogogluxController").GetComponent<TrogogluxController>()._nbTrogoglux == 0) {
				foreach(Transform child in Bibliotheque.bibliotheque["projectiles"].transform) {
					Destroy(child.gameObject);
				}
			}
			foreach(Collider2D col in GetComponents<Collider2D>()) {
				col.enabled = false;
			}
			if(GetComponent<LaunchCutscene>() != null)
				GetComponent<LaunchCutscene>().LaunchCS();

			_dead = true;
			Destroy(_doppelgangersParent.gameObject);
			StartCoroutine(KillTrog());
		}
	}



	/// <summary>
	/// After one second this component is removed; the GameObject itself survives only when _portal
	/// is set.
	/// </summary>
	public IEnumerator KillTrog() {
		yield return new WaitForSeconds(1);
		Destroy(this);
		if(!_portal) {
			Destroy(gameObject);
		}
	}



	void OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Player") {
			// Contact kills the player unless the player is invincible. An invincible touch
			// instead damages this foe and clears the player's invincibility display, and on the
			// last life point it ends the invincibility too. While stunned, contact does nothing.
			if(!other.gameObject.GetComponent<CharacterControllerScript>().GetInvincible() && !_damaged) {
				gameControllerScript.setCharaIsDead(true);
				SoundScript.instance.PlaySound("end_failure", -1);
			}
			else if(!_damaged) {
				other.gameObject.GetComponent<CharacterControllerScript>().DisplayInvicible(false);
				if(_lifepoints == 1) {
					other.gameObject.GetComponent<CharacterControllerScript>().StartInvicible(false);
				}
				TakeDamage();
			}
		}
	}


	public void SetVisible(bool value) {
		// _isVisible is set for both directions because FixedUpdate runs the fade-out under it and
		// clears it only when alpha reaches zero.
		_isVisible = true;
		if(value) {
			_isAppearing = true;
			_typeVisible = 1;
			_alphaTemp = 0;
		}
		else {
			// The collider turns off at once when hiding, but comes back only once the sprite is
			// fully opaque.
			GetComponent<PolygonCollider2D>().enabled = false;
			_typeVisible = -1;
			_alphaTemp = 1;
		}

	}

	/// <summary>
	/// Alpha change per physics step. With a 0.02 s fixed step, 0.02 / duration covers the full 0
	/// to 1 range in duration seconds.
	/// </summary>
	private float calculAjout(float duration) {
		return 0.02f / duration;
	}

	public bool GetDamaged() {
		return _damaged;
	}
	public bool GetVisible() {
		return _isVisible;
	}
}
