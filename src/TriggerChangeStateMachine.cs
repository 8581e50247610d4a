/*
 * Each frame, when the shared "changeStateMachine" switch exists and is true, calls ChangeState on
 * the MachineScript of GeantRouxbot, then calls TurnSwitch with false.
 */
using UnityEngine;

public class TriggerChangeStateMachine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// A leftover entry is removed at start.
		if(SwitchController.interrupteurs.ContainsKey("changeStateMachine"))
			SwitchController.interrupteurs.Remove("changeStateMachine");
	}
	
	// Update is called once per frame
	void Update () {
		if(SwitchController.interrupteurs.ContainsKey("changeStateMachine"))
		{
			if(SwitchController.interrupteurs["changeStateMachine"])
			{
				GameObject.Find("GeantRouxbot").GetComponent<MachineScript>().ChangeState();
				SwitchController.TurnSwitch("changeStateMachine", false);
			}
		}
	}
}
