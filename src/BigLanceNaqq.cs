/*
 * A lance projectile that, once launched, slides toward a point 50 units away in a direction taken
 * from its own z rotation. Start turns the rotation into x and y offsets and builds that target
 * point. LaunchLance, called by the pattern controller after spawning, sets the speed and lets
 * Update move the lance. OnTriggerEnter2D removes the lance on walls, or ends the run when the
 * lance reaches the trigger named "ancetre".
 */
using UnityEngine;

public class BigLanceNaqq : MonoBehaviour {

    public float _speed;
    bool _go;
    int _sens;
    int _sensX;
    int _sensY;
    Vector3 _dir;

	// Use this for initialization
	void Start () {

        // eulerAngles.z lies in [0, 360), and each of the four checks below adds one offset, so
        // diagonal angles match two of them. For example, z = 135 passes this check (134 to 136)
        // and the next one, giving _sensY = 50 and _sensX = -50, so the lance heads up and left; z
        // = 45 passes this one and the last, heading up and right.
        if(transform.rotation.eulerAngles.z == 90f || (transform.rotation.eulerAngles.z < 136f && transform.rotation.eulerAngles.z > 134f || transform.rotation.eulerAngles.z < 46f && transform.rotation.eulerAngles.z > 44f))
        {
            _sens = 1;
            _sensY = 50;
            _dir = new Vector3(transform.position.x, transform.position.y + 50, transform.position.z);
        }

        if(transform.rotation.eulerAngles.z == 180f || (transform.rotation.eulerAngles.z < 136f && transform.rotation.eulerAngles.z > 134f || transform.rotation.eulerAngles.z < 226f && transform.rotation.eulerAngles.z > 224f))
        {
            _sens = 2;
            _sensX = -50;
            _dir = new Vector3(transform.position.x - 50, transform.position.y, transform.position.z);
        }

        if (transform.rotation.eulerAngles.z == 270f || (transform.rotation.eulerAngles.z < 226f && transform.rotation.eulerAngles.z > 224f || transform.rotation.eulerAngles.z < 316f && transform.rotation.eulerAngles.z > 314f))
        {
            _dir = new Vector3(transform.position.x, transform.position.y - 50, transform.position.z);
            _sensY = -50;
            _sens = 3;
        }

        if (transform.rotation.eulerAngles.z == 0f || (transform.rotation.eulerAngles.z < 316f && transform.rotation.eulerAngles.z > 314f || transform.rotation.eulerAngles.z < 46f && transform.rotation.eulerAngles.z > 44f))
        {
            _sensX = 50;
        }

        // The target is rebuilt from the summed offsets, so it replaces any _dir set above; z = 0
        // gives a point 50 units to the right.
        _dir = new Vector3(transform.position.x + _sensX, transform.position.y + _sensY, transform.position.z);

    }

	// Update is called once per frame
	void Update () {

        if (_go)
        {
            // _speed is a distance per frame and is not scaled by frame time; the lance stops once
            // it reaches _dir.
            transform.position = Vector3.MoveTowards(transform.position, _dir, _speed);
        }
	}

    public void LaunchLance(float speed)
    {
        _go = true;
        _speed = speed;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Walls")
        {
            // Destroy takes effect at the end of the frame, so the check below still runs on this
            // call.
            Destroy(this.gameObject);
        }

        if (other.isTrigger)
        {
            if(other.name == "ancetre")
            {
                Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().setCharaIsDead(true);
                SoundScript.instance.PlaySound("end_failure", -1f, 0f);
            }
        }
    }
}
