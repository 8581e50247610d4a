using UnityEngine;

/// <summary>
/// Base enemy: sens is the facing sign (1 or -1) and maxSpeed the charge speed that Move
/// overwrites.
/// </summary>
public class EnemyScript : MonoBehaviour {
	public int sens;
	public float maxSpeed = 2f;
	public float speed;

	protected GameObject character;
	protected CharacterControllerScript charaScript;
	protected GameObject gameController;
	protected GameController gameControllerScript;
	protected SoundScript soundScript;

	//Permet de faire se retourner notre sprite
	public void Flip(bool first = false) {
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;

		if(!first) {
			sens *= -1;
		}
	}

	//Permet de déclencher les actions du gâteau quand il meurt
	public void Dead() {		
		soundScript.PlaySound("end_failure", -1f);
	}

	//Permet de changer les valeurs pour changer le pattern quand il fonce sur toi
	public void Move(int leSens, float laSpeed) {
		sens = leSens;
		maxSpeed = laSpeed;
	}
}
