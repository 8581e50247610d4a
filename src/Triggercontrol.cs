/*
 * Takes control away while the player's trigger collider is inside and gives it back on exit.
 */
using UnityEngine;

public class Triggercontrol : MonoBehaviour 
{
	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag=="Player" &&other.isTrigger)
		{
			other.GetComponent<CharacterControllerScript>().controlOK=false;
		}
	}
	void OnTriggerExit2D(Collider2D other) 
	{
		if (other.tag=="Player" &&other.isTrigger)
		{
			other.GetComponent<CharacterControllerScript>().controlOK=true;
		}
	}
}
