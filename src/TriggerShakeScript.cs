/*
 * Shakes the main camera when the player enters. With _oneshot, it then destroys only this
 * component and leaves the collider.
 */
using UnityEngine;

public class TriggerShakeScript : MonoBehaviour 
{
	public bool _oneshot;
	public float _decay;
	public float _intensity;

	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag=="Player")
		{
			Camera.main.GetComponent<CameraShake>().Shake(Camera.main.gameObject, _decay,_intensity);
			if (_oneshot){Destroy (this);}
		}
	}
}
