/*
 * Polls the shared "missile" switch each frame. When it is on, launchers spawn missiles and the
 * switch goes off again.
 */
using UnityEngine;

public class TriggerLaunchMissile : MonoBehaviour 
{
	public GameObject _launchers;
	
	void Start()
	{
		// Clears earlier switch state at load, so missiles do not fire at once.
		if (SwitchController.interrupteurs.ContainsKey("missile")){SwitchController.interrupteurs.Remove("missile");}
	}
	void Update()
	{
		if (SwitchController.interrupteurs.ContainsKey("missile"))
		{
			if (SwitchController.interrupteurs["missile"])
			{
				// Visits child indices 1, 4, 7 and so on, because index 0 is _launchers itself.
				for (int a=1;a<_launchers.GetComponentsInChildren<Transform>().Length;a+=3)
				{
					_launchers.GetComponentsInChildren<Transform>()[a].GetComponent<LauncherStalagtiteScript>().SpawnMissile(true);
				}
				SwitchController.TurnSwitch("missile",false);
			}
		}
	}
}
