/*
 * A walking robot enemy built on EnemyScript. FixedUpdate moves it along ground at maxSpeed, or at
 * maxSpeed + 2 on top of another enemy. It freezes the robot while the level rotates. It turns it
 * around when a forward-down probe finds no ground or a forward probe finds a wall. It also
 * records whether the character is below it. StartExplode stops the robot and, after 1 s, strips
 * its body, then sets _exploded. From then on FixedUpdate grows and shrinks the two laser objects
 * and finally destroys the robot. StopRouxbot pauses it for 2 s.
 */
using System.Collections;
using UnityEngine;

public class RouxbotScript : EnemyScript
{
	/// <summary>
	/// hit is the ledge probe. The two wall probes sit at a quarter of the sprite height above and
	/// below the centre.
	/// </summary>
	RaycastHit2D hit;
	RaycastHit2D hitWall1;
	RaycastHit2D hitWall2;

	Vector2 vect;

	bool grounded;
	bool enemyBelow;
	bool stop;
	/// <summary>
	/// Public flags for other scripts. below means the character is lower than the robot's top.
	/// belowCeiling means it is lower than the robot's bottom while getIsCeiled() holds.
	/// </summary>
	public bool below;
	public bool belowCeiling;
	float timeElapsed;
	float timeStop;


	public LayerMask whatIsWall;
	public LayerMask whatIsGround;
	public LayerMask whatIsEnemy;
	public Transform groundCheck;

	GameObject hat;

	public bool catapulted;
	/// <summary>
	/// While set, the grounded movement code leaves velocity alone. catapulted is cleared on the
	/// next mobile grounded step.
	/// </summary>
	public bool justCatapulted;
	bool immobile;
	bool wasOnTop;
	/// <summary>
	/// Speed used on top of another enemy, fixed in Start. A maxSpeed of 2 gives 4.
	/// </summary>
	float maxSpeed2;

	bool _exploded;
	bool _goingToExplode;
	float _addScale1 = 0.05f;
	float _addScale2 = 0.08f;
	/// <summary>
	/// 1 means the lasers are growing, -1 means they are shrinking, and 0 means neither.
	/// </summary>
	int _typeLaser;
	public GameObject laser1;
	public GameObject laser2;
	float _newScale1;
	float _newScale2;
	public Animator anim;
	void Start()
	{
		// A sens of 0 is replaced by a random -1 or 1. Both random -1 and a preset -1 call
		// Flip(true) once.
		if (sens == 0) {
			if (Random.Range (0, 2) == 1) {
				sens = -1;
				Flip (true);
			} else {
				sens = 1;
			}
		} else if (sens == -1) {
			Flip (true);
		}

		character = Bibliotheque.bibliotheque ["character"];
		charaScript = character.GetComponent<CharacterControllerScript> ();
		// The last Transform returned carries the sprite's Animator and Renderer, so child order
		// in the prefab matters.
		anim = GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator> ();

		gameController = Bibliotheque.bibliotheque ["gameController"];
		gameControllerScript = gameController.GetComponent<GameController>();
		soundScript = Bibliotheque.bibliotheque ["soundScript"].GetComponent<SoundScript>();

		immobile = false;
		catapulted = false;
		timeElapsed = 0.0f;
		justCatapulted = false;
		belowCeiling = false;
		enemyBelow = false;

		maxSpeed2 = maxSpeed + 2;

		// Continuous detection keeps fast moves from passing through thin colliders.
		GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

		// Robots with a speed of 0 never get "Depart" here and stay in their idle animation.
		if (maxSpeed > 0) {
			anim.SetBool ("Depart", true);
		}
	}

	void FixedUpdate()
	{
		if(GameController.rotationNow && !_exploded)
		{
			// Robots are frozen while the level rotates; an exploded one has no body left.
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
		}
		else if(!_exploded)
		{

			// grounded and enemyBelow come from the overlap tests at the end of the previous step,
			// so this decision lags one physics step.
			if (grounded || enemyBelow) {
				if (!justCatapulted) {
					if (!immobile) {
						if (grounded) {
							// The first grounded step after riding an enemy flips the robot once.
							if (wasOnTop) {
								Flip (false);
								wasOnTop = false;
							}
							GetComponent<Rigidbody2D> ().velocity = new Vector2 (sens * maxSpeed, GetComponent<Rigidbody2D> ().velocity.y);
						}

						if (enemyBelow) {
							wasOnTop = true;
							GetComponent<Rigidbody2D> ().velocity = new Vector2 (sens * maxSpeed2, GetComponent<Rigidbody2D> ().velocity.y);
						}
						catapulted = false;
					} else {
						GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, GetComponent<Rigidbody2D> ().velocity.y);
					}
				} 
			} else {
				// In the air and not catapulted, horizontal speed is zeroed so the robot falls
				// straight down.
				if (!catapulted && !justCatapulted) {
					GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, GetComponent<Rigidbody2D> ().velocity.y);
				}
			}

			if (character != null && !charaScript.getIsEnded ()) {
				if (character.transform.position.y < transform.position.y + GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer> ().bounds.size.y / 2) {
					below = true;
				} else {
					below = false;
				}

				// For a robot at y 0 with a sprite 1 high, below holds when the character's y is
				// under 0.5. belowCeiling holds when it is under -0.5 and ceiled.
				if (character.transform.position.y < transform.position.y - GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer> ().bounds.size.y / 2 && charaScript.getIsCeiled ()) {
					belowCeiling = true;
				} else {
					belowCeiling = false;
				}
			}

			// Both tests use the same circle of radius 0.1, centred 0.1 above groundCheck, on
			// different layers.
			grounded = Physics2D.OverlapCircle (new Vector2 (groundCheck.position.x, groundCheck.position.y + 0.1f), 0.1f, whatIsGround); 
			enemyBelow = Physics2D.OverlapCircle (new Vector2 (groundCheck.position.x, groundCheck.position.y + 0.1f), 0.1f, whatIsEnemy); 

			// For a 1 × 1 sprite facing right, the cast starts at (x + 0.4, y − 0.4) and runs 0.2
			// units along (0.125, −0.2). A miss means a ledge is ahead.
			hit = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer> ().bounds.size.x / 2.5f * sens, transform.position.y - GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer> ().bounds.size.y / 2.5f), new Vector2 (GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer> ().bounds.size.x / 8f * sens, -GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer> ().bounds.size.y / 5f), 0.2f, whatIsGround);
			// Wall probes start a full sprite width ahead and are only 0.01 long, so they hit only
			// walls touching that point.
			hitWall1 = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Renderer> ().bounds.size.x * sens, transform.position.y + GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Renderer> ().bounds.size.y / 4f), new Vector2 (GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Renderer> ().bounds.size.x / 2f * sens, 0f), 0.01f, whatIsWall);
			hitWall2 = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Renderer> ().bounds.size.x * sens, transform.position.y - GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Renderer> ().bounds.size.y / 4f), new Vector2 (GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform> ().Length - 1].GetComponent<Renderer> ().bounds.size.x / 2f * sens, 0f), 0.01f, whatIsWall);
		
			if (!hit || hitWall1 || hitWall2) {
				// Turning happens only while standing on ground, mobile, not catapulted, not on an
				// enemy and outside a rotation.
				if (grounded && !immobile && !catapulted && !immobile && !GameController.rotationNow && !enemyBelow) {
					Flip (false);
				}
			}
			
		}

		if (_exploded)
		{
			// _newScale1 starts at 0, so the applied height goes 0, 0.05, 0.10 and so on. It
			// passes 0.5 after about a dozen steps. The collider heights grow by 0.08 per step
			// alongside it.
			if (_typeLaser == 1)
			{
				laser1.transform.localScale = new Vector3(5, _newScale1, 1);
				laser2.transform.localScale = new Vector3(5, _newScale1, 1);
				laser1.GetComponent<BoxCollider2D>().size = new Vector2(1, _newScale2);
				laser2.GetComponent<BoxCollider2D>().size = new Vector2(1, _newScale2);
				_newScale1 += _addScale1;
				_newScale2 += _addScale2;

				if (laser1.transform.localScale.y > 0.5f)
				{
					_typeLaser = -1;
				}

			}
			else if (_typeLaser == -1)
			{
				laser1.transform.localScale = new Vector3(5, _newScale1, 1);
				laser2.transform.localScale = new Vector3(5, _newScale1, 1);
				laser1.GetComponent<BoxCollider2D>().size = new Vector2(1, _newScale2);
				laser2.GetComponent<BoxCollider2D>().size = new Vector2(1, _newScale2);
				_newScale2 -= _addScale2;
				_newScale1 -= _addScale1;

				// After the scale falls below 0, both lasers are clamped to 0 height.
				if (laser1.transform.localScale.y < 0)
				{
					laser1.transform.localScale = new Vector3(5, 0, 1);
					laser2.transform.localScale = new Vector3(5, 0, 1);

					Destroy (GetComponentsInChildren<Transform>()[4].gameObject);
					// Removing this component stops FixedUpdate, so this branch runs only once.
					Destroy(this);
					// The robot object itself is removed 2 s later.
					Destroy(gameObject, 2f);
				}	
			}
		}
	}



	/// <summary>
	/// Must be run with StartCoroutine. The robot stands still for 1 s first. _exploded is set just
	/// after the Rigidbody is removed, so the movement code that reads it stops.
	/// </summary>
	public IEnumerator StartExplode()
	{
		anim.SetBool ("Depart", false);
		immobile = true;
		_goingToExplode = true;
		_typeLaser = 1;
		yield return new WaitForSeconds(1f);
		Destroy(GetComponent<Rigidbody2D>());
		_exploded = true;
		Destroy(GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length -1].GetComponent<Renderer>());
		Destroy(GetComponentsInChildren<Transform>()[4].GetComponent<Renderer>());

		// One explosion lowers the CountRouxbot counter by one, if that object exists.
		if (GameObject.Find ("CountRouxbot") != null) {
			Debug.Log (name);
			GameObject.Find ("CountRouxbot").GetComponent<CountRouxbotScript> ().DecreaseCountdown ();
		}

		foreach(Collider2D col in GetComponentsInChildren<Collider2D>())
		{
			// The Laser and Laser2 colliders stay, so the lasers keep their hit areas while they
			// animate.
			if(col.name != "Laser" && col.name != "Laser2")
				Destroy(col);
		}
	}

	IEnumerator DestroyIt()
	{
		yield return new WaitForSeconds(2f);
		Destroy(gameObject);

	}

	IEnumerator PutBackStraight()
	{
		yield return new WaitForSeconds(.02f);
		transform.Rotate(new Vector3(0f, 0f, -45f));
	}

	/// <summary>
	/// Pauses the robot for 2 s, then restarts the walk animation. Without bulle the robot turns
	/// with a 50% chance. With bulle, scale.x is set to equal sens when it was exactly ±1: sens −1
	/// with scale 1 becomes −1.
	/// </summary>
	public IEnumerator StopRouxbot( bool bulle = false )
	{
		anim.SetBool ("Depart", false);
		immobile = true;
		timeStop = 0;
		yield return new WaitForSeconds(2f);
		anim.SetBool ("Depart", true);
		if (!bulle) {
			if (Random.Range (0, 2) == 1) {
				Flip (false);
			}
		} else {
			Vector3 scale = transform.localScale;
			if(sens == -1 & scale.x == 1 || sens == 1 & scale.x == -1)
			{
				scale.x *= -1;
			}
			transform.localScale = scale;
		}
		immobile = false;
	}

	public bool getImmobile()
	{
		return immobile;
	}

	/// <summary>
	/// Also resets timeElapsed.
	/// </summary>
	public void setImmobile(bool value)
	{
		immobile = value;
		timeElapsed = 0;
	}

	IEnumerator GoImmobile(bool value)
	{
		yield return new WaitForSeconds(0.1f);
		immobile = value;
	}

	public bool GetGoingToExplode()
	{
		return _goingToExplode;
	}

	public void SetGoingToExplode(bool value)
	{
		_goingToExplode = value;
	}
}
