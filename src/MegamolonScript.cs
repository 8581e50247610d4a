using System.Collections;
using UnityEngine;

/// <summary>
/// World-2 walker whose body parts (BodyF1Script) kill the hero: runs at sens * maxSpeed, turns at
/// walls and ledges, falls after a level turn and gets up once it lands. Dead() is EnemyScript's:
/// the "end_failure" sound of the hero's death.
/// </summary>
public class MegamolonScript : EnemyScript
{
	private RaycastHit2D hit;
	private RaycastHit2D hitWall1;
	private RaycastHit2D hitWall2;

	//Le joueur est-il en dessous ? En dessous et accroché au plafond ?
	public bool below;
	public bool belowCeiling;

	private bool grounded;
	private bool immobile;
	private bool fallen;
	private float speedBeforeFall;

	public LayerMask whatIsWall;
	public LayerMask whatIsGround;
	public Transform groundCheck;

	public Animator anim;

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

		character = Bibliotheque.bibliotheque["character"];
		charaScript = character.GetComponent<CharacterControllerScript>();
		soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();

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
		Vector3 size = anim.GetComponent<Renderer>().bounds.size;

		// below: the hero is lower than the top of the sprite; belowCeiling: lower than its bottom
		// and hanging from the ceiling.
		if(character != null && !charaScript.getIsEnded())
		{
			below = character.transform.position.y < transform.position.y + size.y / 2;
			belowCeiling = character.transform.position.y < transform.position.y - size.y / 2 && charaScript.getIsCeiled();
		}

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

		if(grounded && !fallen && !immobile)
		{
			body.velocity = new Vector2(sens * maxSpeed, body.velocity.y);
		}
		else
		{
			body.velocity = new Vector2(0, body.velocity.y);
		}

		// Ledge probe ahead and down, and two wall probes a quarter height above and below centre.
		hit = Physics2D.Raycast(new Vector2(transform.position.x + size.x / 2.5f * sens, transform.position.y - size.y / 2.5f), new Vector2(size.x / 8f * sens, -size.y / 5f), 0.2f, whatIsGround);
		hitWall1 = Physics2D.Raycast(new Vector2(transform.position.x + size.x / 2.5f * sens, transform.position.y + size.y / 4f), new Vector2(size.x / 2f * sens, 0), 0.08f, whatIsWall);
		hitWall2 = Physics2D.Raycast(new Vector2(transform.position.x + size.x / 2.5f * sens, transform.position.y - size.y / 4f), new Vector2(size.x / 2f * sens, 0), 0.08f, whatIsWall);

		if((!hit || hitWall1 || hitWall2) && grounded && !immobile && !fallen)
		{
			Flip(false);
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

	public void setImmobile(bool value)
	{
		immobile = value;
	}
}
