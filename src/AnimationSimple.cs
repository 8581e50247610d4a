/*
 * Each physics step, checks a 0.15-radius circle at groundCheck against the whatIsGround layers
 * and passes that result and the truncated vertical speed to an Animator.
 */
using UnityEngine;

public class AnimationSimple : MonoBehaviour {

	public Animator anim;

	bool grounded = false;

	public LayerMask whatIsGround;
	public Transform groundCheck;

	// Use this for initialization
	void Start () {
		// Uses the Animator on the last Transform that the child search returns, which includes
		// this object itself.
		anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
	}
	
	void FixedUpdate () 
	{
		grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y), 0.15f, whatIsGround);
		anim.SetBool("Ground", grounded);
		anim.SetInteger("EtatSaut", (int)GetComponent<Rigidbody2D>().velocity.y);
	}
}
