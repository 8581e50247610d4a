using UnityEngine;

public class TriggerDash : MonoBehaviour {

	public bool _os = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Only the player's trigger collider starts a dash, so his solid collider does not dash
		// him a second time.
		if(other.tag == "Player" && other.isTrigger)
		{
			StartCoroutine(other.gameObject.GetComponent<CharacterControllerScript>().Dash());
			// When set, the trigger is disabled after its first use.
			if(_os)
				this.GetComponent<Collider2D>().enabled = false;
			
		}

	}
}
