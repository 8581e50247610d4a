/*
 * Slows all game time to quarter speed when the player enters; nothing here restores it.
 */
using UnityEngine;

public class TriggerTime : MonoBehaviour 
{
	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag=="Player"){Time.timeScale=0.25f;}
	}
}
