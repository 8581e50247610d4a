/*
 * When a Player-tagged collider touches it and the rotation controller is idle, it starts
 * RotationController.Rotation with sens, spawns an effect that is destroyed after 2 seconds, and
 * hides its own renderers. Start looks up the controller under the key "rotationController" in
 * Bibliotheque and loads the effect prefab from Resources, so both must exist before the first
 * touch.
 */
using UnityEngine;
using System.Collections;

public class RotationBall : MonoBehaviour 
{
	public int sens; // -1 = aiguilles dune montre, contraire si 1. Alterne si 0.
	public int rotation; // 0 = verticale, 1 = horizontale
	private GameObject rotationController;

	GameObject prefabExplode;

	// Use this for initialization
	void Start () 
	{
		rotationController = Bibliotheque.bibliotheque["rotationController"];
		prefabExplode = Resources.Load ("Prefabs/FX/sphereRot_ramassage") as GameObject;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Player" && !rotationController.GetComponent<RotationController>().GetRotate()) 
		{
			other.GetComponent<Rigidbody2D>().interpolation = RigidbodyInterpolation2D.None;
			GameObject goWayToExplode = Instantiate (prefabExplode, new Vector3 (transform.position.x, transform.position.y, 0), transform.rotation);
			// Parents the effect to the grandparent rather than to this object, so it is not
			// hidden along with this object's renderers.
			goWayToExplode.transform.parent = transform.parent.parent;
			StartCoroutine (DestroyFX (goWayToExplode, 2f));
			StartCoroutine (rotationController.GetComponent<RotationController> ().Rotation (sens));
			// Only renderers are turned off, and colliders stay enabled.
			Activate (false);
		}
	}

	IEnumerator DestroyFX(GameObject fx, float time)
	{
		yield return new WaitForSeconds (time);
		Destroy (fx);
	}

	public void Activate(bool value)
	{
		// The list includes this object's own Transform, and the line after the loop also requires
		// this object to have a Renderer.
		foreach (Transform children in GetComponentsInChildren <Transform> ()) 
		{
			if (children.GetComponent<Renderer>() != null) 
			{
				children.GetComponent<Renderer>().enabled = value;
			}
		}
		GetComponent<Renderer>().enabled = value;
	}
}
