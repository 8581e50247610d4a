/*
 * Scrolls an object left while the shared static flag is set, and puts it back at its start once
 * it passes the end x.
 */
using UnityEngine;

public class BackgroundMoving : MonoBehaviour {

	public Vector3 posDepart;
	public Vector3 posFin;
	
	public static bool MoveOK = false;
	public float speed = 0.1f;


	// Use this for initialization
	void Start () {
		// A zero vector counts as unset here.
		if(posDepart == new Vector3(0,0,0))
			posDepart = this.transform.localPosition;

		if(posFin == new Vector3(0,0,0))
			posFin = new Vector3(-15, 0,0);
	}
	
	// Update is called once per frame
	void Update () {
		if (MoveOK) {
			this.transform.Translate(new Vector3(-speed*Time.deltaTime, 0,0));
			if(this.transform.position.x < posFin.x)
			{
				this.transform.localPosition = posDepart;
			}
		}

	}



}
