using UnityEngine;

/// <summary>
/// World-4 stalactite missile. It flies straight in direction sens (1 down, 2 left, 3 up, 4 right:
/// one step per clockwise quarter turn), is frozen while the level turns and kills the hero it
/// touches.
/// </summary>
public class MissileStalagtiteScript : MonoBehaviour
{
	//Le niveau tourne
	public static bool rotation;

	public int sens = 1;
	public float speed = 5f;

	private GameObject gameController;
	private SoundScript soundScript;

	void Start()
	{
		gameController = Bibliotheque.bibliotheque["gameController"];
		soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
	}

	void FixedUpdate()
	{
		if(rotation)
		{
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
		}
		else
		{
			GetComponent<Rigidbody2D>().velocity = Direction() * speed;
		}
	}

	private Vector2 Direction()
	{
		switch(sens)
		{
			case 2: return new Vector2(-1, 0);
			case 3: return new Vector2(0, 1);
			case 4: return new Vector2(1, 0);
			default: return new Vector2(0, -1);
		}
	}

	public int GetSens()
	{
		return sens;
	}

	//Nouveau sens après une rotation ; la vitesse reprend à la fin du tour
	public void SetSpeed(int value)
	{
		sens = value;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Player")
		{
			gameController.GetComponent<GameController>().setCharaIsDead(true);
			soundScript.PlaySound("end_failure", -1, 0);
			Destroy(gameObject);
		}
	}
}
