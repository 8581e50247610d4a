/*
 * While the parent Breakable reports usable, this trigger counts a staying player toward death and
 * removes any Rampant that touches it. Leaving resets the player's count.
 */
using UnityEngine;

public class TriggerKillsBreakable : MonoBehaviour 
{
	GameController gameControllerScript;
	private float timeElapsed;
	void Start()
	{
		gameControllerScript= Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>();
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if(transform.parent.gameObject.GetComponent<Breakable>().GetUsable()){
		if (other.isTrigger && other.tag=="Player")
		{
			// Adds 0.1 per stay callback, not per second, so death comes after about 50 callbacks.
			timeElapsed+=0.1f;
			if(timeElapsed>5f){
				gameControllerScript.setCharaIsDead(true);
			}
		}
		if (other.isTrigger && other.tag=="Rampant")
		{
			transform.parent.gameObject.GetComponent<Breakable>().listRampant.Remove(other.gameObject);
			// Sets the layer of the second-to-last transform under the parent to 25.
			transform.parent.gameObject.GetComponentsInChildren<Transform>()[transform.parent.gameObject.GetComponentsInChildren<Transform>().Length-2].gameObject.layer= 25;
			StartCoroutine(other.GetComponent<Enemy2Script>().DestroyFlying());
			}
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag=="Player"){
		timeElapsed=0;

		}
	}
}
