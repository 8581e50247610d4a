/*
 * On entry, flips the player through its controller or an NPC by negating its x scale. It then
 * disables its own collider, whatever entered.
 */
using UnityEngine;

public class TriggerTurnScript : MonoBehaviour 
{
	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag=="Player"){other.GetComponent<CharacterControllerScript>().Flip();}
		if (other.tag=="NPC"){Turn(other.GetComponent<Transform>());}
		GetComponent<Collider2D>().enabled=false;
	}

	void Turn(Transform npc){
		Vector3 _scale = npc.localScale;
		_scale.x *= -1;
		npc.localScale = _scale;
	}

}
