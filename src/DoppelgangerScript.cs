/*
 * Drives a copy of the player that kills the player on touch once made opaque, hurts Alpha and
 * Gamma, and switches collision with layer-28 objects by height. Start clears _invincible after a
 * zero-second wait, so it takes effect a frame later. _transparent is changed only through
 * SetTransparent, and _hit keeps Gamma from being damaged twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoppelgangerScript : MonoBehaviour {

	private bool _hit = false;									//Vridnix planté

	private GameObject gameController;
	private CharacterControllerScript charaScript;
	private GameController gameControllerScript;

	private bool _invincible = true;
	private bool _transparent = true;
		
	//Initialisation
	void Start (){

		gameController = Bibliotheque.bibliotheque["gameController"];		
		gameControllerScript = gameController.GetComponent<GameController>();

		StartCoroutine(StopInvincible());

		// This ignores collisions between this layer and layer 23 for the whole physics world, not
		// just this instance.
		Physics2D.IgnoreLayerCollision(gameObject.layer,23);
	}

	//mise à jour
	void Update () {
		
	}

	//Plus invincible
	IEnumerator StopInvincible()
	{
		yield return new WaitForSeconds(0);
		_invincible = false;
	}

	//Collision
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.name == "vridniX" && !GameController.rotationNow && !other.GetComponent<CharacterControllerScript>().getIsEnded())
		{
			//Si icône est activé, il meure lui aussi
			if(other.GetComponent<CharacterControllerScript>().GetInvincible())
			{
				Destroy(gameObject);
			}
			else
			{
				// It starts transparent, so touching the player does nothing until
				// SetTransparent(false) is called.
				if(!_transparent)
				{
					gameControllerScript.setCharaIsDead(true);
					SoundScript.instance.PlaySound("end_failure", -1, 0);
				}
			}
		}

		if(other.tag == "Trogoglux")
		{
			if(other.name == "Alpha" && !_invincible && !other.GetComponent<AlphaScript>().GetCooldownDamage())
			{
				other.GetComponent<AlphaScript>().TakeDamage();
				Destroy(gameObject);
			}

			if(other.name == "Beta")
			{
				
			}

			if(other.name == "Gamma" && !_invincible && !other.GetComponent<GammaScript>().GetDamaged() && !_hit)
			{
				_hit = true;
				other.GetComponent<GammaScript>().TakeDamage();

				// Removing the controller, collider and body leaves the copy where it was hit
				// while the death animation on the last child's Animator plays out.
				Destroy(GetComponent<CharacterControllerScript>());
				Destroy(GetComponent<Collider2D>());
				Destroy(GetComponent<Rigidbody2D>());

				GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetBool("Mort",true);

				StartCoroutine(CooldownDeath());
			}
		}

		if(other.gameObject.layer == 28)
		{
			if(other.transform.position.y < transform.position.y)
			{
				// Collision with the trigger's parent is kept when the trigger sits below this
				// object and ignored when it is above, so the copy can rise through and stand on
				// top.
				Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(),other.transform.parent.GetComponent<Collider2D>(), false);
			}
			else
			{
				Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(),other.transform.parent.GetComponent<Collider2D>(), true);
			}
		}		
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if(other.gameObject.layer == 28)
		{
			if(other.transform.position.y < transform.position.y)
			{
				Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(),other.transform.parent.GetComponent<Collider2D>(), false);
			}
			else
			{
				// This is the same rule as on entry, checked again each frame while overlapping;
				// the two-argument call ignores collision by default.
				Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(),other.transform.parent.GetComponent<Collider2D>());
			}
		}
	}

	//Attende d'être mort
	IEnumerator CooldownDeath()
	{
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}

	public bool GetHit()
	{
		return _hit;
	}

	public void SetTransparent(bool value)
	{
		_transparent = value;
	}
}
