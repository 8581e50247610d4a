/*
 * When vridniX's trigger collider enters while ScrollingCut is in state _numState, it retargets
 * ScrollingCut to _numCible.
 */
using UnityEngine;

public class TriggerScrollCut : MonoBehaviour 
{	
	public int _numState;
	public int _numCible;

	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.isTrigger && other.name=="vridniX" 
		&& GameObject.Find("ScrollingCut").GetComponent<ScrollingCut>().GetState()==_numState)
		{
			GameObject.Find("ScrollingCut").GetComponent<ScrollingCut>().ChangeCible(_numCible);
		}
	}
}
