using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shot that rebounds off walls and lodges at the contact point on the fourth wall hit, since
/// compteurExplo starts at 4.
/// </summary>
public class BouncingShots : MonoBehaviour {

	private Vector2 _velocityCollide;								//Direction du tir au moment de la collision avec le mur

	private Vector2 _velocity;										//Direction du tir au moment du tir

	private Animator anim;											//Animateur de Vridni

	private GameObject gameController;
	private GameController gameControllerScript;

	/// <summary>
	/// False for the first 0.5 s after Start, then CooldownKill sets it true.
	/// </summary>
	private bool _killOK = false;									//Vridnix peut mourir ?
	private bool _isPlanted = false;								//Il est planté ?
	private bool _isBall = false;									//C'est une boule ?
	private int _numAlpha = 0;										//Numéro de la boule

	private int compteurExplo = 4;

	//Initialisation
	void Start () 
	{
		gameController = Bibliotheque.bibliotheque["gameController"];		
		gameControllerScript = gameController.GetComponent<GameController>();

		_killOK = false;
		StartCoroutine(CooldownKill());

		// Index 1 is the first child in hierarchy order, because index 0 is this transform itself;
		// at least one child with an Animator is required.
		anim = GetComponentsInChildren<Transform>()[1].GetComponent<Animator>();

		if(gameControllerScript.numMonde == 4)
		{
			anim.SetInteger("Type",1);
		}
	}

	//Vridni peut mourir si il a touché un mur avant cette durée
	IEnumerator CooldownKill()
	{
		yield return new WaitForSeconds(0.5f);
		_killOK = true;
	}
	
	// Update is called once per frame
	public void Update () 
	{		
		// Once the counter reaches zero the Rigidbody2D is destroyed, so velocity is no longer
		// written.
		if(compteurExplo > 0)
		{
			//Rotation et velocité
			if(_isBall)
			{
				// A ball is held still every frame, whatever velocity physics would give it.
				GetComponent<Rigidbody2D>().velocity = new Vector2(0f,0f);
			}
			else
			{
				GetComponent<Rigidbody2D>().velocity = _velocity;
			}
		}
	}

	public IEnumerator LaunchDirection(Vector2 direction)
	{
		// Waits 0.2 s before aiming; if ChangeState ran meanwhile, the direction is never set.
		yield return new WaitForSeconds(0.2f);
		if(!_isBall)
		{
			SetDirection(direction);
		}
	}

	//Direction du tir
	public void SetDirection(Vector2 direction) 
	{
		//Donner une direction
		_velocity = direction;

		//Rotation de l'image selon le vecteur
		RotateImage(_velocity);
	}

	//Rotation de l'image et donc du champ de vision du boss ; et du collider aussi
	void RotateImage(Vector2 velocity) 
	{
		if(this != null && gameObject != null)
		{
			// Both branches apply the same counter-rotation, so the level angle always cancels out
			// before the travel angle is added.
			if(Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z < 91f && Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z > 89f)
			{
				transform.localRotation = Quaternion.Euler(0,0,-Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z);
			}
			else
			{
				transform.localRotation = Quaternion.Euler(0,0,-Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z);
			}

			float yy = Mathf.Abs(velocity.y);
			float xx = Mathf.Abs(velocity.x);

			float bb = Mathf.Sqrt(Mathf.Pow(yy,2) + Mathf.Pow(xx,2));

			// Angle from vertical, in degrees. For velocity (3,4): bb = 5, asin(0.6) is about
			// 36.87, so a shot going up and right turns by -36.87. A zero vector gives 0/0 and a
			// NaN angle.
			float angle = (180.0f / Mathf.PI) * (Mathf.Asin(xx / bb));

			//Rotation à gauche
			if(velocity.x < 0 && velocity.y >= 0)
			{
				transform.Rotate(new Vector3(0, 0, angle));
			}

			//Rotation à droite
			if(velocity.x >= 0 && velocity.y >= 0)
			{
				transform.Rotate(new Vector3(0, 0, -angle));
			}

			//Rotation à gauche
			if(velocity.x < 0 && velocity.y < 0)
			{
				transform.Rotate(new Vector3(0, 0, - 180 - angle ));
			}

			//Rotation à droite
			if(velocity.x >= 0 && velocity.y < 0)
			{
				transform.Rotate(new Vector3(0, 0, 180 + angle));
			}
		}
	}

	//Si Vridni touche
	void OnCollisionEnter2D(Collision2D collision)
	{
		//Si il touche un mur
		if(collision.collider.tag == "Walls")
		{
			// Each wall hit counts down; the animator gets the remaining count.
			compteurExplo--;

			anim.SetInteger("CompteurExplo",compteurExplo);
			anim.SetBool("Rebond",true);

			//On récupère les coordonnées du point de collision
			ContactPoint2D contact = collision.contacts[0];

			if(compteurExplo > 0)
			{
				//Differents vecteurs de rebond selon la collision
				if(contact.normal.x == 1 || contact.normal.x == -1)
				{
					// Reflects the velocity stored by OnTriggerEnter2D as the wall was neared, not
					// the current one, which the collision has already altered.
					_velocity = new Vector2(-_velocityCollide.x,_velocityCollide.y);
				}
				else
				if(contact.normal.y == 1 || contact.normal.y == -1)
				{
					_velocity = new Vector2(_velocityCollide.x,-_velocityCollide.y);
				}

				//Rotation
				RotateImage(_velocity);
			}
			else
			{
				_isPlanted = true;
				
				//Plantage du tir
				Destroy(GetComponent<Rigidbody2D>());

				// Layer and collider change once the body is removed, so the lodged shot stops
				// colliding as before.
				gameObject.layer = 16;
				Destroy(GetComponent<Collider2D>());
				transform.rotation = new Quaternion();
				transform.Rotate(new Vector3(0,0,Bibliotheque.bibliotheque["level"].transform.rotation.eulerAngles.z));
				transform.position = new Vector3(contact.point.x, contact.point.y,transform.position.z);

				//Rotation de l'image
				if(contact.normal.x == 1)
				{
					// Turns the lodged shot to face away from the wall, offset by the level's
					// current rotation.
					transform.Rotate(new Vector3(0, 0,270 - Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z));
				}
				if(contact.normal.x == -1)
				{
					transform.Rotate(new Vector3(0, 0,90 - Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z));
				}
				if(contact.normal.y == 1)
				{
					transform.Rotate(new Vector3(0, 0,0 - Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z));
				}
				if(contact.normal.y == -1)
				{
					transform.Rotate(new Vector3(0, 0,180 - Bibliotheque.bibliotheque["level"].transform.localRotation.eulerAngles.z));
				}
			}
			

			
		}
	}

	public void SetNewVelocity()
	{
		// Turns the travel direction by 90 degrees clockwise, e.g. (1,0) becomes (0,-1).
		_velocity = Quaternion.Euler(0,0,-90) * _velocity;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		//En danger
		if(other.tag == "Walls")
		{
			//Récupérer la velocité
			_velocityCollide = GetComponent<Rigidbody2D>().velocity;
		}
	}

	public void ChangeState()
	{
		_isBall = true;
		anim.SetBool("Bonus",true);
	}

	public bool GetIsPlanted()
	{
		return _isPlanted;
	}

	public bool GetIsBall()
	{
		return _isBall;
	}

	public int GetCompteurExplo()
	{
		return compteurExplo;
	}
}
