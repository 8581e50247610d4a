using UnityEngine;

/// <summary>
/// Online leaderboard screen, on the object of HSController: keeps the rank text the server gives
/// for each level table and shows the connection error.
/// </summary>
public class LeaderboardController : MonoBehaviour {

	public GameObject _connectionError;				// message shown when the server cannot be reached

	public int stateRank = -1;						// rank page shown, -1 while none is
	public string[] myResult = new string[16];		// the player's raw rank text, per level table

	public void connectionProblem () {
		if(_connectionError != null) {
			_connectionError.SetActive(true);
		}
	}
}
