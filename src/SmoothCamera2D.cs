using UnityEngine;

/// <summary>
/// Smooth camera follow of the hero, keeping the camera's own z.
/// </summary>
public class SmoothCamera2D : MonoBehaviour {

	public bool activeScroll = true;
	public Transform target;
	public float dampTime = 0.15f;

	void Start () {
		if (target == null)
			SetTarget();
	}

	// Follows the current hero (found again after it was re-created).
	public void SetTarget () {
		GameObject hero = GameObject.Find("vridniX");
		if (hero == null)
			hero = GameObject.FindGameObjectWithTag("Player");
		if (hero != null)
			target = hero.transform;
	}

	void LateUpdate () {
		if (!activeScroll || target == null)
			return;
		Vector3 goal = new Vector3(target.position.x, target.position.y, transform.position.z);
		// Closes a fixed share of the gap per second, whatever the frame time.
		float t = dampTime > 0f ? 1f - Mathf.Exp(-Time.deltaTime / dampTime) : 1f;
		transform.position = Vector3.Lerp(transform.position, goal, t);
	}
}
