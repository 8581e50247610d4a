/*
 * When the player's trigger collider enters, calls the main camera's CameraZoom with distance,
 * duration and the zoom flag.
 */
using UnityEngine;

public class TriggerZoom : MonoBehaviour 
{
	public float distance;
	public float duration;
	public bool zoom;

	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.isTrigger && other.tag=="Player")
		{
			Camera.main.GetComponent<CameraZoom>().Zoom(Camera.main.gameObject, distance, duration,0,zoom);
		}
	}
}
