/*
 * Watches the shared "doubleCam" switch and calls ChangeCam(-1) when it turns true and
 * ChangeCam(1) when it turns false, each once per change.
 */
using UnityEngine;

public class TriggerDoubleCam : MonoBehaviour {

	/// <summary>
	/// The two flags are set in opposite branches, so values true, false, true give -1, 1, -1; an
	/// initial false still gives 1, since both start false.
	/// </summary>
	bool firstOK = false;

	bool firstNot = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(SwitchController.interrupteurs.ContainsKey("doubleCam"))
		{
			if(SwitchController.interrupteurs["doubleCam"])
			{
				if(!firstOK)
				{
					GameObject.Find("DoubleCameraController").GetComponent<DoubleCameraScript>().ChangeCam(-1);
					firstOK = true;
					firstNot = false;
				}
			}
			else if(!firstNot)
			{
				GameObject.Find("DoubleCameraController").GetComponent<DoubleCameraScript>().ChangeCam(1);
				firstNot = true;
				firstOK = false;
			}
		}
	}
}
