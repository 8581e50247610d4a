using UnityEngine;

/// <summary>
/// Creature the hero can carry (Ramassage type 0). When picked up it stops moving and running.
/// </summary>
public class StagiaireScript : MonoBehaviour
{
	public void SetPickedUp(bool value)
	{
		if(value)
		{
			// The last Transform carries the Animator.
			GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetBool("Depart", false);
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
		}
	}
}
