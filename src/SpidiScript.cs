/*
 * A walker that moves horizontally at _speed after Launch(true). Each physics step it casts 6
 * units ahead on the whatIsVridnix layers and turns around on a hit. Flip negates both the
 * direction and scale.x.
 */
using UnityEngine;

public class SpidiScript : MonoBehaviour
{
	public float _speed;
	bool _go;
	GameObject _chara;
	Animator _anim;
	int _sens = 1;

	public LayerMask whatIsVridnix;
	RaycastHit2D hitvridniX;
	// Use this for initialization
	void Start ()
	{
		_chara = Bibliotheque.bibliotheque ["character"];
		_anim = GetComponentsInChildren<Transform> ()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator> ();
	}

	void FixedUpdate ()
	{
		if (_go)
		{
			// The ray follows _sens, so after a flip the next cast looks the other way.
			hitvridniX = Physics2D.Raycast (new Vector2 (transform.position.x , transform.position.y), new Vector2 (_sens, 0), 6, whatIsVridnix);

			if (hitvridniX)
			{
				Flip();
			}
			GetComponent<Rigidbody2D>().velocity = new Vector2(_speed * _sens, GetComponent<Rigidbody2D>().velocity.y);
		}

	}


	/// <summary>
	/// Launch(false) stops velocity being set but doesn't zero the velocity already there.
	/// </summary>
	public void Launch(bool value)
	{
		_anim.SetBool ("Depart", value);
		_go = value;
	}

	public void Flip()
	{
		_sens *= -1;
		Vector3 scale = transform.localScale;
		scale.x *= -1;
		transform.localScale = scale;	
	}
}
