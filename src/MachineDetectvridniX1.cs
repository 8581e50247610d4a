/*
 * When a trigger collider named "vridniX" enters or stays in this trigger, the MachineScript two
 * parents up is asked to raise its left leg at speed 0.1, unless a leg move is already running.
 */
using UnityEngine;

public class MachineDetectvridniX1 : MonoBehaviour {

	void Start () {
	
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.isTrigger && other.name == "vridniX") {
			if (!transform.parent.parent.GetComponent<MachineScript>().GetMoveJambe1()) {
				transform.parent.parent.GetComponent<MachineScript>().MoveJambe(transform.parent.parent.GetComponent<MachineScript>().GetPosPointLJ1(), 0.1f);
			}
		}
	}

	/// <summary>
	/// Repeats the enter check each step, so a new stomp starts as soon as the previous leg move
	/// finishes.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
		if (other.isTrigger && other.name == "vridniX") {
			if (!transform.parent.parent.GetComponent<MachineScript>().GetMoveJambe1()) {
				transform.parent.parent.GetComponent<MachineScript>().MoveJambe(transform.parent.parent.GetComponent<MachineScript>().GetPosPointLJ1(), 0.1f);
			}
		}
	}

}
