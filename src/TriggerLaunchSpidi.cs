/*
 * Waits for the shared "GoSpidi" switch, launches the object named Spidi once, then turns the
 * switch off. Start clears any earlier value.
 */
using UnityEngine;

public class TriggerLaunchSpidi : MonoBehaviour 
{
	void Start()
	{
		if (SwitchController.interrupteurs.ContainsKey("GoSpidi")){SwitchController.interrupteurs.Remove("GoSpidi");}
	}
	void Update()
	{
		if (SwitchController.interrupteurs.ContainsKey("GoSpidi"))
		{
			if (SwitchController.interrupteurs["GoSpidi"])
			{
				GameObject.Find("Spidi").GetComponent<SpidiScript>().Launch(true);
				SwitchController.TurnSwitch("GoSpidi",false);
			}
		}
	}
}
