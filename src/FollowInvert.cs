/*
 * Each physics step keeps this object at the target's x plus _newX, at the fixed height _newY,
 * with its own z.
 */
using UnityEngine;

public class FollowInvert : MonoBehaviour {

    public GameObject _target;
    public float _newX;
    public float _newY;

	// Use this for initialization
	void Start () {

    }
	
	void FixedUpdate () {

        transform.position = new Vector3(_target.transform.position.x + _newX, _newY, transform.position.z);

    }
}
