/*
 * Animation event handlers for a child whose parent follows it. On start, the parent moves to the
 * child's position. Midway, the scenario number is set to -1. At the end, the started flag is
 * cleared in LateUpdate.
 */
using UnityEngine;

public class MoveAnimation : MonoBehaviour {

    private bool animation_finished;
    private bool animation_started;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void animationStarted()
    {
        animation_started = true;
        animation_finished = false;
        transform.parent.position = this.transform.position;
    }

    public void animationMiddle()
    {
        GetComponent<Animator>().SetInteger("NumAnimScenario", -1);
    }

    public void animationFinished()
    {
        animation_finished = true;
    }

    void LateUpdate()
    {
        if (animation_finished  && animation_started)
        {
            animation_started = false;
        }
    }
}
