/*
 * Each frame it checks the shared "SpawnDoppel" switch. If it is on, it starts Gamma's
 * doppelganger coroutine and turns the switch off, so one activation spawns once.
 */
using UnityEngine;

public class TriggerSpawnDoppelganger : MonoBehaviour 
{
	void Start()
	{
	}
	void Update()
	{
		if (SwitchController.interrupteurs.ContainsKey("SpawnDoppel"))
		{
			if (SwitchController.interrupteurs["SpawnDoppel"])
			{
				StartCoroutine(GameObject.Find("Gamma").GetComponent<GammaScript>().SpawnDoppelganger());
				SwitchController.TurnSwitch("SpawnDoppel",false);
			}
		}
	}
}
