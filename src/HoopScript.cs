using System.Collections;
using UnityEngine;

/// <summary>
/// World-1 walker: runs at sens * maxSpeed, turns at walls and ledges, falls after a level turn
/// (ChangeBody, SetFallen) and gets up once it lands.
/// </summary>
public class HoopScript : EnemyScript
{
	private RaycastHit2D hit;
	private RaycastHit2D hitWall1;
	private RaycastHit2D hitWall2;

	private bool grounded;
	private bool immobile;
	private bool fallen;
	private float speedBeforeFall;

	public LayerMask whatIsWall;
	public LayerMask whatIsGround;
	public Transform groundCheck;

	public Animator anim;

	//Est-il catapulté par un tremplin ? L'est-il en ce moment ?
	public bool catapulted;
	public bool justCatapulted;
	//Court comme vridniX : il ne tourne pas au bord du vide et garde sa vitesse en l'air
	public bool _moveLikevridniX;

	private GameObject body1;
	private GameObject body2;

	void Start()
	{
		// Sens 0 picks a random side; -1 starts facing left.
		if(sens == 0)
		{
			sens = 1;
			if(Random.Range(0, 2) == 1)
			{
				sens = -1;
				Flip(true);
			}
		}
		else if(sens == -1)
		{
			Flip(true);
		}

		// The last Transform is the sprite with the Animator and Renderer; [1] and [2] are the
		// standing and the fallen bodies, so the prefab's child order matters.
		anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
		body1 = GetComponentsInChildren<Transform>()[1].gameObject;
		body2 = GetComponentsInChildren<Transform>()[2].gameObject;
		body2.SetActive(false);

		GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		if(maxSpeed > 0)
		{
			anim.SetBool("Depart", true);
		}
	}

	void FixedUpdate()
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if(GameController.rotationNow)
		{
			// Held still while the level turns.
			body.velocity = new Vector2(0, 0);
			return;
		}

		grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y + 0.1f), 0.1f, whatIsGround);

		// Fallen after a turn: it gets up on landing.
		if(fallen && grounded)
		{
			GetUp();
		}

		if(grounded && !justCatapulted && !fallen)
		{
			if(!immobile)
			{
				body.velocity = new Vector2(sens * maxSpeed, body.velocity.y);
				catapulted = false;
			}
			else
			{
				body.velocity = new Vector2(0, body.velocity.y);
			}
		}
		else if(!catapulted && !justCatapulted && !_moveLikevridniX)
		{
			// In the air without a launch it drops straight down.
			body.velocity = new Vector2(0, body.velocity.y);
		}

		// Ledge probe ahead and down, and two wall probes a quarter height above and below centre.
		Vector3 size = anim.GetComponent<Renderer>().bounds.size;
		hit = Physics2D.Raycast(new Vector2(transform.position.x + size.x / 2.5f * sens, transform.position.y - size.y / 2.5f), new Vector2(size.x / 8f * sens, -size.y / 5f), 0.2f, whatIsGround);
		hitWall1 = Physics2D.Raycast(new Vector2(transform.position.x + size.x / 2.5f * sens, transform.position.y + size.y / 4f), new Vector2(size.x / 2f * sens, 0), 0.08f, whatIsWall);
		hitWall2 = Physics2D.Raycast(new Vector2(transform.position.x + size.x / 2.5f * sens, transform.position.y - size.y / 4f), new Vector2(size.x / 2f * sens, 0), 0.08f, whatIsWall);

		// Running like the hero, it walks off ledges instead of turning.
		if((!hit && !_moveLikevridniX) || hitWall1 || hitWall2)
		{
			if(grounded && !immobile && !catapulted && !fallen)
			{
				Flip(false);
			}
		}
	}

	//Corps couché pendant la chute après une rotation
	public void ChangeBody(bool value)
	{
		if(value && maxSpeed != 0)
		{
			speedBeforeFall = maxSpeed;
		}
		if(value)
		{
			maxSpeed = 0;
		}
		body1.SetActive(!value);
		body2.SetActive(value);
	}

	public void SetFallen(bool value)
	{
		fallen = value;
	}

	void GetUp()
	{
		ChangeBody(false);
		fallen = false;
		anim.SetBool("Depart", true);
		anim.SetBool("Chute", false);
		StartCoroutine(WaitGetUp());
	}

	IEnumerator WaitGetUp()
	{
		// Back to its speed from before the fall, moving again 0.55 s after landing.
		yield return new WaitForSeconds(0.5f);
		maxSpeed = speedBeforeFall;
		yield return new WaitForSeconds(0.05f);
		immobile = false;
	}

	public bool getImmobile()
	{
		return immobile;
	}

	public void setImmobile(bool value)
	{
		immobile = value;
	}
}
