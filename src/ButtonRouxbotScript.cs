using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonRouxbotScript : MonoBehaviour {

	private bool _explodeAlready = false;							//Le joueur a déja déclenché l'explosion
	
	//Si le joueur monte sur le bouton
	void OnTriggerEnter2D(Collider2D other)
	{
		// The flag makes the explosion start only once, even if the player enters the trigger
		// again.
		if(other.tag == "Player" && !_explodeAlready)
		{
			_explodeAlready = true;

			//Explosion
			StartCoroutine(transform.parent.GetComponent<RouxbotScript>().StartExplode());

			// Moves the button to a set offset within its parent, then removes it 1 s later.
			transform.localPosition = new Vector2(0,0.39f);
			//Destruction du bouton
			StartCoroutine(DestroyButton());
		}
	}

	//Destruction du bouton
	IEnumerator DestroyButton()
	{
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
