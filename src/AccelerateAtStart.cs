using UnityEngine;

public class AccelerateAtStart : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Launches the character straight down at 15 units per second when this object starts.
		Bibliotheque.bibliotheque ["character"].GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, -15);
		Bibliotheque.bibliotheque ["character"].GetComponent<CharacterControllerScript> ().anim.SetBool ("Depart", true);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
