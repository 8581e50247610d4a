/*
 * Passes the shared "setDepart" switch to the character's SetDepart at most once per value. The
 * first true reading calls SetDepart(true), and the first false reading calls SetDepart(false).
 */
using UnityEngine;

public class TriggerSetDepartVridnix : MonoBehaviour 
{
	/// <summary>
	/// These latch forever, so flipping the switch back later has no effect.
	/// </summary>
	bool _first1;
	bool _first2;

	void Start()
	{
		if (SwitchController.interrupteurs.ContainsKey("setDepart")){SwitchController.interrupteurs.Remove("setDepart");}
	}
	void Update()
	{
		if (SwitchController.interrupteurs.ContainsKey("setDepart"))
		{
			if (SwitchController.interrupteurs["setDepart"])
			{
				if(!_first1)
				{
					Bibliotheque.bibliotheque["character"].GetComponent<CharacterControllerScript>().SetDepart(true);
					_first1=true;
				}
			}
			else
			{
				if(!_first2)
				{
					Bibliotheque.bibliotheque["character"].GetComponent<CharacterControllerScript>().SetDepart(false);
					_first2=true;
				}
			}
		}
	}
}
