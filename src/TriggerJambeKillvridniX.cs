/*
 * Marks the character as dead and plays "end_failure" when a collider named LeftLeg enters while
 * the trigger collider named vridniX is inside.
 */
using UnityEngine;

public class TriggerJambeKillvridniX : MonoBehaviour {

	bool _vridniXIn = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.isTrigger && other.name == "vridniX")
		{
			_vridniXIn = true;

		}

		// LeftLeg gets no isTrigger check, and vridniX must have entered first.
		if(other.name == "LeftLeg" && _vridniXIn)
		{
			Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().setCharaIsDead(true);
			SoundScript.instance.PlaySound("end_failure", -1, 0);
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		
		if(other.isTrigger && other.name == "vridniX")
		{
			_vridniXIn = false;
		}
	}
}
