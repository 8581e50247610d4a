/*
 * Kills the player on contact. When a collider named vridniX enters while its level is not ended,
 * or one named ancetre enters, and no level rotation is running, the game controller is told the
 * character died and the failure sound plays.
 */
using UnityEngine;

public class DeathCharacter : MonoBehaviour 
{
	private GameObject character;
	private GameObject gameController;

	private CharacterControllerScript charaScript;
	private GameController gameControllerScript;

	private int state;

	private int rotation;


	// Use this for initialization
	void Start () 
	{
		character = Bibliotheque.bibliotheque["character"];
		gameController = Bibliotheque.bibliotheque["gameController"];
		
		gameControllerScript = gameController.GetComponent<GameController>();
		charaScript = character.GetComponent<CharacterControllerScript>();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.name == "vridniX" && !charaScript.getIsEnded() && !GameController.rotationNow)
		{
			
			gameControllerScript.setCharaIsDead(true);
			SoundScript.instance.PlaySound("end_failure", -1, 0);
		}
		// The ancetre case skips the getIsEnded check, so it only waits out rotations.
		if(other.name == "ancetre" && !GameController.rotationNow)
		{
			
			gameControllerScript.setCharaIsDead(true);
			SoundScript.instance.PlaySound("end_failure", -1, 0);
		}
	}
}
