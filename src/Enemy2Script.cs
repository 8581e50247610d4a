using System.Collections;
using UnityEngine;

/// <summary>
/// World-3 crawler ("Rampant"). It is frozen while the level turns (static rotation) and, after the
/// turn, gets back the velocity RotationController hands it; a catapult launch follows the turn.
/// </summary>
public class Enemy2Script : MonoBehaviour
{
	//Le niveau tourne
	public static bool rotation;

	//0 catapultage déclenché, 1 et 3 vol, 2 et 4 catapulté dans le vide, 5 catapulté par le joueur
	public int state;
	//Sens du catapultage, de 1 à 4 comme CatapulteScript.state
	public int sensCatapult = 1;

	private bool dying;

	void FixedUpdate()
	{
		if(rotation && GetComponent<Rigidbody2D>() != null)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
		}
	}

	//Remet l'ennemi droit et lui rend sa vitesse après la rotation
	public void Rotation(Vector2 velocity)
	{
		StartCoroutine(AfterRotation(velocity));
	}

	//Le catapultage suit la rotation : un cran de plus par tour, 4 revient à 1
	public void RotationCatapulte(Vector2 velocity, int sens)
	{
		sensCatapult = sens == 4 ? 1 : sens + 1;
		// The launch turns a quarter with it, e.g. up (0, v) becomes right (v, 0).
		StartCoroutine(AfterRotation(new Vector2(velocity.y, -velocity.x)));
	}

	public int GetSensCatapult()
	{
		return sensCatapult;
	}

	IEnumerator AfterRotation(Vector2 velocity)
	{
		while(rotation)
		{
			yield return new WaitForSeconds(0f);
		}
		transform.rotation = new Quaternion();
		GetComponent<Rigidbody2D>().velocity = velocity;
	}

	//Détruit le rampant ; lancée à chaque pas tant qu'il reste dans la zone, seule la première compte
	public IEnumerator DestroyFlying()
	{
		if(!dying)
		{
			dying = true;
			foreach(Collider2D col in GetComponents<Collider2D>())
			{
				col.enabled = false;
			}
			// The removal does not depend on the coroutine's owner living on.
			Destroy(gameObject, 0.5f);
		}
		yield return new WaitForSeconds(0f);
	}
}
