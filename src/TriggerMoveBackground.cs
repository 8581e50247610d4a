/*
 * On player entry, halts the main camera's scrolling and sets the shared flag that lets the
 * background move.
 */
using UnityEngine;

public class TriggerMoveBackground : MonoBehaviour 
{
	void Start()
	{
	}
	void Update()
	{
	}

	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag=="Player")
		{
			Camera.main.GetComponent<SmoothCamera2D>().activeScroll=false;
			BackgroundMoving.MoveOK=true;
		}
	}
}
