using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fragile block or floor. It is usable (whole) until the hero breaks it by jumping or dropping off
/// it; its kill trigger (TriggerKillsBreakable) only works while it is usable.
/// </summary>
public class Breakable : MonoBehaviour
{
	//Les rampants posés sur le bloc
	public List<GameObject> listRampant = new List<GameObject>();

	private bool usable = true;

	public bool GetUsable()
	{
		return usable;
	}

	//Casse le bloc : les rampants encore dessus tombent avec lui
	public void GoBreak()
	{
		if(!usable)
		{
			return;
		}
		usable = false;
		foreach(GameObject rampant in listRampant)
		{
			if(rampant != null && rampant.GetComponent<Enemy2Script>() != null)
			{
				rampant.GetComponent<Enemy2Script>().StartCoroutine(rampant.GetComponent<Enemy2Script>().DestroyFlying());
			}
		}
		listRampant.Clear();
		Destroy(gameObject);
	}
}
