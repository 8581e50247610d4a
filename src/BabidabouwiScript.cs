using UnityEngine;

/// <summary>
/// World-4 creature moved by cutscenes like a character: MoveCharacter starts it running in a
/// direction at a speed, StopRun stops it.
/// </summary>
public class BabidabouwiScript : MonoBehaviour
{
	public int sens = 1;
	public float speed;

	public Animator anim;

	private bool immobile;
	private bool isGone;

	void Awake()
	{
		// The last Transform carries the Animator ("Depart").
		anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
		// A speed set in the scene starts it running.
		isGone = speed != 0;
	}

	void FixedUpdate()
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if(GameController.rotationNow)
		{
			body.velocity = new Vector2(0, 0);
		}
		else if(isGone && !immobile)
		{
			body.velocity = new Vector2(sens * speed, body.velocity.y);
		}
	}

	//Scénario : court dans la direction laSens à la vitesse laSpeed
	public void MoveCharacter(int laSens, float laSpeed)
	{
		// Faces the new direction first; localScale.x must be exactly 1 or -1.
		if((laSens == -1 && transform.localScale.x == 1) || (laSens == 1 && transform.localScale.x == -1))
		{
			Flip(true);
		}
		sens = laSens;
		speed = laSpeed;
		if(speed != 0)
		{
			isGone = true;
		}
		else
		{
			StopRun();
		}
	}

	//Arrêter la course
	public void StopRun()
	{
		isGone = false;
		GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
	}

	public void setImmobile(bool value)
	{
		immobile = value;
	}

	//Retourne le sprite ; sans first, il change aussi de sens
	public void Flip(bool first = false)
	{
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;

		if(!first)
		{
			sens *= -1;
		}
	}
}
