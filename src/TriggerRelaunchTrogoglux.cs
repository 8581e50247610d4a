using UnityEngine;

public class TriggerRelaunchTrogoglux : MonoBehaviour 
{	
	// Use this for initialization
	void Start () 
	{
	
	}
	// Update is called once per frame
	void Update () 
	{
		// There is no Start cleanup here, so a switch already true fires on the first frame.
		if (SwitchController.interrupteurs.ContainsKey("RelaunchTrog"))
		{
			if (SwitchController.interrupteurs["RelaunchTrog"])
			{
				// _ready is set before StartSpawn(4) runs.
				GameObject.Find("Gamma").GetComponent<GammaScript>()._ready=true;
				GameObject.Find("Gamma").GetComponent<GammaScript>().StartSpawn(4);
				SwitchController.TurnSwitch("RelaunchTrog",false);
			}
		}
	}
}
