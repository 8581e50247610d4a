/*
 * Trigger sensor that flags contact with objects tagged Moving or Caisse, and separately with
 * Walls, exposing both flags through getters.
 */
using UnityEngine;

public class WallColliders : MonoBehaviour {
	
	bool isColliding = false;
	bool isWalling = false;
    bool CollideHorizontal = false;
    bool CollideVertical = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnTriggerEnter2D(Collider2D other){

        if ((other.tag == "Moving") || (other.tag == "Caisse")) 
        {
			isColliding = true;
		}

		if (other.tag == "Walls") 
		{
			isWalling = true;
		}
	}

	void OnTriggerStay2D(Collider2D other){

		
	}

	void OnTriggerExit2D(Collider2D other)
	{
		
		// The flags are plain booleans, so the first exit of a matching tag clears them. For
		// example, leaving one of two overlapping Walls colliders sets isWalling false.
		if ((other.tag == "Moving") || (other.tag == "Caisse")) 
		{
			isColliding = false;
		}
		if(other.tag == "Walls")
		{
			isWalling = false;
		}
	}
	public bool GetIsColliding()
	{
		return isColliding;
	}

	public bool GetIsWalling()
	{
		return isWalling;
	}
}
