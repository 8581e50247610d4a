/*
 * Pushes objects that enter this trigger upward. The player jumps through its own controller, with
 * a 0.1 s cooldown. NPC, Hoop and Stagiaire tags, Babidabouwi and Vilbel get a force of
 * (_accelerationX, jumpForce) on a Rigidbody2D, and Hoops are flagged catapulted until waitJump
 * seconds pass.
 */
using UnityEngine;
using System.Collections;

public class TriggerJumpScript : MonoBehaviour 
{
	public float _jumpForce;
	public float _accelerationX;
	public float waitJump;
	public bool _suite;
	public bool _os=true;

	/// <summary>
	/// Set false for 0.1 s after each player jump, so several enter events close together give only
	/// one jump.
	/// </summary>
	private bool cooldownOK=true;
	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag=="Player" && cooldownOK)
		{
			other.GetComponent<CharacterControllerScript>().Jump(_jumpForce);
			// With _os set, the first player or NPC hit disables this collider, and nothing here
			// turns it back on.
			if (_os){GetComponent<Collider2D>().enabled=false;}
			StartCoroutine(coolJump());
		}
		if (other.tag=="NPC" || other.tag=="Hoop"||other.tag=="Stagiaire")
		{
			// These tags push the parent's Rigidbody2D, not one on the collider itself.
			Jump(other.transform.parent.GetComponent<Rigidbody2D>(),_jumpForce);
			if (_os){GetComponent<Collider2D>().enabled=false;}
		}
		if (other.tag=="Babidabouwi" || other.name=="Vilbel")
		{
			Jump(other.GetComponent<Rigidbody2D>(),_jumpForce);
		}
	}

	void OnTriggerStay2D(Collider2D other) 
	{
		if (other.tag=="Babidabouwi" || other.name=="Vilbel")
		{
			// Applied on every stay step, so the force adds up while the body stays inside.
			Jump(other.GetComponent<Rigidbody2D>(),_jumpForce);
		}
	}

	IEnumerator coolJump()
	{
		cooldownOK=false;
		yield return new WaitForSeconds(0.1f);
		cooldownOK=true;
	}

	void Jump(Rigidbody2D body,float jumpForce=0){

		if (body.tag=="Hoop"){
			body.GetComponent<HoopScript>().catapulted=true;
			body.GetComponent<HoopScript>().justCatapulted=true;
			StartCoroutine(Cooldownstate(body));
		}
		body.AddForce (new Vector2(_accelerationX,jumpForce));
	}
	IEnumerator Cooldownstate(Rigidbody2D body)
	{
		yield return new WaitForSeconds (waitJump);
		body.GetComponent<HoopScript>().catapulted=false;
		body.GetComponent<HoopScript>().justCatapulted=false;
	}
}
