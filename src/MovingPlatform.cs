/*
 * Moves a platform back and forth between two marker points read from its parent's hierarchy, and
 * stops while GameController.rotationNow is set. setNewTarget reads the points, Start aims at the
 * first one, and FixedUpdate swaps the destination on arrival, keeping state as a signed direction
 * code.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
	public float speed=0.03f;

	Vector3 pointA;
	Vector3 pointB;
	Vector3 target;

	public int state;

	
	void Start()
	{
		// The later checks overwrite the earlier ones, so a target both above and to the right
		// gives 2: horizontal wins, and a target at the current position leaves state at 0.
		setNewTarget (true);

		//avec 1 la plateforme monte
		//avec 2 elle va a droite

		if (target.y > transform.position.y) {
			state=1;
		}
		if (target.x > transform.position.x) {
			state=2;
		}
		if (target.y < transform.position.y) {
			state=-1;
		}
		if (target.x < transform.position.x) {
			state=-2;
		}
	}
	
	void FixedUpdate()
	{
		//Movement of the platform between A and B
		if(!GameController.rotationNow)
		{
			if(transform.position == pointA)
			{
				target = pointB;
				// Negating keeps the code in step with the new direction, e.g. 2 (right) becomes
				// -2 (left).
				state*=-1;
			}
			else if(transform.position == pointB)
			{
				target = pointA;
				state*=-1;
			}
			transform.position = Vector3.MoveTowards(transform.position, target, speed);
		}
	}

	public void setNewTarget(bool first =false)
	{
		int before;

		// Records which endpoint was aimed at, so the same endpoint is kept after the positions
		// are read again.
		if (target == pointA) {
			before=1;
		}
		else {
			before=2;
		}

		// Index 0 is the parent's own Transform, so 1 and 2 are the next two Transforms in its
		// hierarchy.
		pointA = transform.parent.gameObject.GetComponentsInChildren<Transform> ()[1].position;
		pointB = transform.parent.gameObject.GetComponentsInChildren<Transform> ()[2].position;

		if (first) 
		{
			target=pointA;
		}
		else 
		{
			if 	    (before == 1)
			{
				target=pointA;
			}
			if(before == 2)
			{
				target=pointB;
			}
		}

	}

	public int getState()
	{
		return state;
	}
}
