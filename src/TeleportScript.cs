/*
 * Moves any collider whose parent is tagged Livings to secondTeleport, offset by 0.5 units toward
 * the side chosen by orientationSecond. isTeleporting is static, so one jump blocks every
 * teleporter for waitTP seconds, which also stops the arrival from sending the object straight
 * back.
 */
using UnityEngine;
using System.Collections;

public class TeleportScript : MonoBehaviour {
	
	public int numTeleport;
	public GameObject secondTeleport;
	public int orientationSecond;

	static bool isTeleporting;

	float newPosX;
	float newPosY;

	static float waitTP = 1f;

	// Use this for initialization
	void Start ()
	{
		// Each instance resets the shared flag when it starts.
		isTeleporting = false;
		newPosX = 0;
		newPosY = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (this.tag == "Teleport" && other.transform.parent.tag == "Livings" && !isTeleporting) 
		{
			// Any value other than 1 to 4 matches no case, so the position stored from the
			// previous jump (0, 0 at first) is used.
			switch (orientationSecond) {
			case 1: // haut
				newPosX = secondTeleport.transform.position.x;
				newPosY = secondTeleport.transform.position.y + 0.5f;
				break;
			case 2:	// droite
				newPosX = secondTeleport.transform.position.x + 0.5f;
				newPosY = secondTeleport.transform.position.y;
				break;
			case 3: // bas
				newPosX = secondTeleport.transform.position.x;
				newPosY = secondTeleport.transform.position.y - 0.5f;
				break;
			case 4: // gauche
				newPosX = secondTeleport.transform.position.x - 0.5f;
				newPosY = secondTeleport.transform.position.y;
				break;
			}
			// The Vector2 converts to a Vector3 with z set to 0.
			other.transform.position = new Vector2(newPosX, newPosY);
			StartCoroutine (CooldownTP ());
		}
	}

	IEnumerator CooldownTP()
	{
		isTeleporting = true;
		yield return new WaitForSeconds (waitTP);
		isTeleporting = false;
	}
}
