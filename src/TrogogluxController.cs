using UnityEngine;

/// <summary>
/// Counts the Trogogluxes still alive; the scene sets the starting number.
/// </summary>
public class TrogogluxController : MonoBehaviour
{
	public int _nbTrogoglux;

	//Un Trogoglux de moins
	public void DecreaseNumber()
	{
		_nbTrogoglux--;
	}
}
