using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walker that patrols ground or the backs of other enemies, turning at ledges, walls and when
/// stuck.
/// </summary>
public class CythotekScript : EnemyScript{
	//Doit-on retourner sur le mur (falaise)
	private RaycastHit2D hit;
	private RaycastHit2D hitWall1;
	private RaycastHit2D hitWall2;

	//Alpha essaye d'atteindre les joueurs
	public bool below;
	public bool belowCeiling;

	private Vector2 vect;

	private bool grounded;
	private bool enemyBelow;

	public LayerMask whatIsWall;
	public LayerMask whatIsGround;
	public LayerMask whatIsEnemy;
	public Transform groundCheck; 

	private float timeElapsed;
	//Ils sont immobiles ?
	private bool immobile;

	private GameObject hat;

	private bool wasOnTop;

	private float maxSpeed2;

	//Est ce qu'il a été catapulté (et doit ignorer le temps que Shorwel le freine) ? L'est il en ce moment (=> il y a une frame d'arbitration) ?
	public bool catapulted;
	public bool justCatapulted;

	// Use this for initialization
	void Start () 
	{
		// Sens 0 picks a random side; -1 is flipped to face left at start.
		if(sens == 0)
		{
			//Chooose le côté
			if(Random.Range(0,2) == 1)
			{
				sens = -1;
				Flip(true);
			}
			else
			{
				sens = 1;
			}
		}
		else if(sens == -1)
		{
			Flip(true);
		}

		character = Bibliotheque.bibliotheque["character"];
		charaScript = character.GetComponent<CharacterControllerScript>();
		
		gameController = Bibliotheque.bibliotheque["gameController"];
		
		gameControllerScript = gameController.GetComponent<GameController>();
		soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();

		immobile = false;

		catapulted = false;
		timeElapsed = 0;
		justCatapulted = false;
		belowCeiling = false;
		enemyBelow = false;

		// Runs 2 units faster when standing on another enemy than on ground.
		maxSpeed2 = maxSpeed + 2;

		GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous; 
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameController.rotationNow)
		{
			// Stopped completely while the level is rotating.
			GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
		}
		else
		{
			if(grounded || enemyBelow)
			{
				if(!justCatapulted)
				{
					//Mouvement si le gars à les pieds sur le sol
					if(!immobile)
					{
						if(grounded)
						{
							// The flip when landing back on ground after riding an enemy undoes
							// the facing from the ride.
							if(wasOnTop)
							{
								Flip(false);
								wasOnTop = false;
							}
							GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
						}

						if(enemyBelow)
						{
							wasOnTop = true;
							GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed2, GetComponent<Rigidbody2D>().velocity.y);
						}
						catapulted = false;
					}
				}
			}
			else
			{
				//Il ne bouge plus
				if(!catapulted && !justCatapulted)
				{
					// Airborne and not catapulted: horizontal speed is cancelled, so it falls
					// straight down.
					GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
				}
				
			}
		}
		

		//Détecter pôsition Vridni
		if(character != null && !charaScript.getIsEnded())
		{
			//Alpha l'a vu ?
			if(character.transform.position.y < (transform.position.y + GetComponent<Renderer>().bounds.size.y/2)) 
			{
				below = true;
			}
			else
			{
				below = false;
			}

			//Alpha l'a vu ?
			if(character.transform.position.y < (transform.position.y - GetComponent<Renderer>().bounds.size.y/2) && charaScript.getIsCeiled()) 
			{
				belowCeiling = true;
			}
			else
			{
				belowCeiling = false;
			}
		}

		//Grounded ?
		grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x,groundCheck.position.y + 0.1f), 0.1f, whatIsGround);
		enemyBelow = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x,groundCheck.position.y + 0.1f), 0.1f, whatIsEnemy);

		//Retourner
		hit = Physics2D.Raycast(new Vector2(transform.position.x + GetComponent<Renderer>().bounds.size.x/2.5f * sens,transform.position.y - GetComponent<Renderer>().bounds.size.y/2.5f ), new Vector2(GetComponent<Renderer>().bounds.size.x/8 * sens,-GetComponent<Renderer>().bounds.size.y/5),0.13f,whatIsGround);
		hitWall1 = Physics2D.Raycast(new Vector2(transform.position.x + GetComponent<Renderer>().bounds.size.x/2.5f * sens,transform.position.y + GetComponent<Renderer>().bounds.size.y/4) ,new Vector2(GetComponent<Renderer>().bounds.size.x/2f * sens ,0) ,0.08f,whatIsWall);
		hitWall2 = Physics2D.Raycast(new Vector2(transform.position.x + GetComponent<Renderer>().bounds.size.x/2.5f * sens,transform.position.y - GetComponent<Renderer>().bounds.size.y/4) ,new Vector2(GetComponent<Renderer>().bounds.size.x/2f * sens ,0) ,0.08f,whatIsWall);
		// Turns when no ground lies ahead of the feet or a wall touches the upper or lower probe;
		// only while grounded and free to move.
		if(!hit || hitWall1 || hitWall2)
		{
			if(grounded &&  !immobile && !catapulted
			&& !immobile && !GameController.rotationNow && !enemyBelow)
			{
				Flip(false);
			}
		}
	}

	void FixedUpdate()
	{
		//S'il est bloqué, on fait demi tour
		if(!immobile && !GameController.rotationNow && GetComponent<Rigidbody2D>().velocity.x < 0.5 && GetComponent<Rigidbody2D>().velocity.x > -0.5 && GetComponent<Rigidbody2D>().velocity.y < 0.5 && GetComponent<Rigidbody2D>().velocity.y > -0.5)
		{
			// Counts time with both velocity axes within ±0.5 while free to move; moving, standing
			// still on purpose or a level turn starts the count again.
			timeElapsed += Time.deltaTime;
		}
		else
		{
			timeElapsed = 0;
		}
		if(timeElapsed > 2)
		{
			// After more than 2 s stuck, tilts 45 degrees for 0.02 s to break the contact, then
			// turns around.
			transform.Rotate(new Vector3(0,0,45));
			StartCoroutine(PutBackStraight());
			Flip(false);
			timeElapsed = 0;
		}
	}

	IEnumerator PutBackStraight()
	{
		yield return new WaitForSeconds(0.02f);
		transform.Rotate(new Vector3(0,0,-45));
	}

	public bool getImmobile()
	{
		return immobile;
	}

	public void setImmobile(bool value)
	{
		// Immobility takes effect 0.1 s later; the stuck timer restarts at once.
		StartCoroutine(GoImmobile(value));
		timeElapsed = 0;
	}

	IEnumerator GoImmobile(bool value)
	{
		yield return new WaitForSeconds(0.1f);
		immobile = value;
	}
	
}
