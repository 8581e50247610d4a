/*
 * Moves _cible to local position _newPos whenever the exact _declencheur object enters.
 */
using UnityEngine;

public class TriggerTeleport : MonoBehaviour 
{
	public GameObject _cible;
	public GameObject _declencheur;
	public Vector3 _newPos;

	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.gameObject==_declencheur)
		{
			_cible.transform.localPosition=_newPos;
		}
	}
}
