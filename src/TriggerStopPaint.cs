/*
 * When the shared "stopPaint" switch is true, calls SetColorOK(false) and ExitPaint on toile's
 * PaintController, disables it, activates _cameraPaint, then calls TurnSwitch with false.
 */
using UnityEngine;

public class TriggerStopPaint : MonoBehaviour {

	public GameObject _cameraPaint;

	// Use this for initialization
	void Start () {
		// A leftover entry is removed at start.
		if(SwitchController.interrupteurs.ContainsKey("stopPaint"))
			SwitchController.interrupteurs.Remove("stopPaint");

	}
	
	// Update is called once per frame
	void Update () {

		if(SwitchController.interrupteurs.ContainsKey("stopPaint"))
		{
			if(SwitchController.interrupteurs["stopPaint"])
			{
				GameObject.Find("toile").GetComponent<PaintController>().SetColorOK(false);
				GameObject.Find("toile").GetComponent<PaintController>().ExitPaint();
				GameObject.Find("toile").GetComponent<PaintController>().enabled = false;
				_cameraPaint.SetActive(true);
				SwitchController.TurnSwitch("stopPaint", false);
			}
		}
	}
}
