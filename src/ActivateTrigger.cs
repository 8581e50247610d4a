/*
 * Turns the 2D collider of a given object on or off.
 */
using UnityEngine;

public class ActivateTrigger : MonoBehaviour {
	
	public GameObject _cible;
	public bool _activate = false;

	void Activate(GameObject cible = null, bool activate = true) 
	{ 
		cible.GetComponent<Collider2D> ().enabled = activate;
	}
}
