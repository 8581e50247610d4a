using UnityEngine;
using System.Collections;

/// <summary>
/// Zooms a camera in or out by a distance over a duration.
/// </summary>
public class CameraZoom : MonoBehaviour {

	private Coroutine zooming;

	// numCutscene is always passed as 0 and is unused here.
	public void Zoom (GameObject cam, float distance, float duration, int numCutscene, bool zoom) {
		if (zooming != null)
			StopCoroutine(zooming);
		zooming = StartCoroutine(Zooming(cam.GetComponent<Camera>(), distance, duration, zoom));
	}

	// Zooming in makes the orthographic size smaller.
	IEnumerator Zooming (Camera camera, float distance, float duration, bool zoom) {
		float start = camera.orthographicSize;
		float end = zoom ? start - distance : start + distance;
		float elapsed = 0f;
		while (elapsed < duration && camera != null) {
			elapsed += Time.deltaTime;
			camera.orthographicSize = Mathf.Lerp(start, end, elapsed / duration);
			yield return null;
		}
		if (camera != null)
			camera.orthographicSize = end;
		zooming = null;
	}
}
