/*
 * A Rouxbot's laser that sets off any other Rouxbot it touches, flagging it as about to explode
 * and starting its StartExplode coroutine.
 */
using UnityEngine;

public class LaserRouxbotScript : MonoBehaviour {

    bool _alreadyTouched;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        // The parent check skips the laser's own Rouxbot, and the flag stops a second hit from
        // starting another explosion.
        if(other.tag == "Rouxbot" && other.transform.parent != transform.parent && !other.transform.parent.GetComponent<RouxbotScript>().GetGoingToExplode())
        {
            other.transform.parent.GetComponent<RouxbotScript>().SetGoingToExplode(true);
            StartCoroutine(other.transform.parent.GetComponent<RouxbotScript>().StartExplode());
        }
    }
}
