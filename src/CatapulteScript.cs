using System.Collections;
using UnityEngine;

/// <summary>
/// Bumper: launches what touches it in the direction state gives (1 up, 2 right, 3 down, 4 left:
/// RotationController steps it on by one per turn, as a clockwise quarter turn moves it).
/// </summary>
public class CatapulteScript : MonoBehaviour
{
	public int state = 1;
	public float _speed = 12f;
	//Temps pendant lequel le héros est catapulté (il ne reprend pas sa course)
	public float _timeCatapulted = 0.5f;

	void OnTriggerEnter2D(Collider2D other)
	{
		Rigidbody2D body = other.GetComponent<Rigidbody2D>();
		if(body == null && other.transform.parent != null)
		{
			body = other.transform.parent.GetComponent<Rigidbody2D>();
		}
		if(body == null)
		{
			return;
		}

		// The hero's run would cancel the launch, so he is marked catapulted for a while.
		if(body.GetComponent<CharacterControllerScript>() != null)
		{
			CharacterControllerScript.catapulted = true;
			CharacterControllerScript.justCatapulted = true;
			StartCoroutine(Cooldownstate());
		}
		body.velocity = Direction() * _speed;
	}

	private Vector2 Direction()
	{
		switch(state)
		{
			case 2: return new Vector2(1, 0);
			case 3: return new Vector2(0, -1);
			case 4: return new Vector2(-1, 0);
			default: return new Vector2(0, 1);
		}
	}

	IEnumerator Cooldownstate()
	{
		yield return new WaitForSeconds(_timeCatapulted);
		CharacterControllerScript.catapulted = false;
		CharacterControllerScript.justCatapulted = false;
	}
}
