using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes an object around its position: the intensity falls by decay each step until it is gone.
/// </summary>
public class CameraShake : MonoBehaviour {

	private Coroutine shaking;
	private GameObject shaken;
	private Vector3 lastOffset = Vector3.zero;

	// suite, pause, numCutscene and continuous are only ever passed as their defaults and are unused here.
	public void Shake (GameObject target, float decay, float intensity, bool suite = false, float pause = 0f, int numCutscene = 0, bool continuous = false) {
		StopShake();
		shaken = target;
		shaking = StartCoroutine(Shaking(target, decay, intensity));
	}

	void StopShake () {
		if (shaking != null)
			StopCoroutine(shaking);
		shaking = null;
		if (shaken != null)
			shaken.transform.position -= lastOffset;
		shaken = null;
		lastOffset = Vector3.zero;
	}

	// The offset of the last step is taken off before the next one, so a moving camera keeps its course.
	IEnumerator Shaking (GameObject target, float decay, float intensity) {
		while (intensity > 0f && target != null) {
			Vector3 offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * intensity;
			target.transform.position += offset - lastOffset;
			lastOffset = offset;
			intensity -= decay;
			yield return new WaitForFixedUpdate();
		}
		if (target != null)
			target.transform.position -= lastOffset;
		lastOffset = Vector3.zero;
		shaken = null;
		shaking = null;
	}
}
