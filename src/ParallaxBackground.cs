using UnityEngine;

/// <summary>
/// Parallax decor: follows a share of the camera's movement. A level turn moves the camera around
/// the origin, so the decor is re-centred on the view for the new orientation instead.
/// </summary>
public class ParallaxBackground : MonoBehaviour
{
	//Part du mouvement de la caméra que suit le décor
	public float _speed = 0.5f;

	private Vector3 lastCamera;

	void Start()
	{
		lastCamera = Camera.main.transform.position;
	}

	void LateUpdate()
	{
		Vector3 cam = Camera.main.transform.position;
		if(!GameController.rotationNow)
		{
			transform.position = new Vector3(transform.position.x + (cam.x - lastCamera.x) * _speed, transform.position.y + (cam.y - lastCamera.y) * _speed, transform.position.z);
		}
		lastCamera = cam;
	}

	public void UpdateParallax(int rotationState)
	{
		Vector3 cam = Camera.main.transform.position;
		transform.position = new Vector3(cam.x, cam.y, transform.position.z);
		lastCamera = cam;
	}
}
