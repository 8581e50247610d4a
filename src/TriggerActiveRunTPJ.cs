/*
 * Each frame, when the shared "runTPJ" switch exists and is true, sets three HoopScript fields on
 * the object named TPJ, then calls TurnSwitch with false for that switch.
 */
using UnityEngine;

public class TriggerActiveRunTPJ : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// A leftover "runTPJ" entry is removed at start, so no earlier value fires this at once.
		if(SwitchController.interrupteurs.ContainsKey("runTPJ"))
			SwitchController.interrupteurs.Remove("runTPJ");
	}
	
	// Update is called once per frame
	void Update () {
		if(SwitchController.interrupteurs.ContainsKey("runTPJ"))
		{
			if(SwitchController.interrupteurs["runTPJ"])
			{
				GameObject.Find("TPJ").GetComponent<HoopScript>()._moveLikevridniX = true;
				GameObject.Find("TPJ").GetComponent<HoopScript>().maxSpeed = 5.3f;
				GameObject.Find("TPJ").GetComponent<HoopScript>().sens = 1;
				SwitchController.TurnSwitch("runTPJ", false);
			}
		}
	}
}
