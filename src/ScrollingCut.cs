using UnityEngine;

/// <summary>
/// Scripted scroll: moves toward the current target of _cibles. The state is the target number.
/// </summary>
public class ScrollingCut : MonoBehaviour {

	public Transform[] _cibles;
	public float _speed = 3f;

	private int _state = 0;

	public int GetState () {
		return _state;
	}

	public void ChangeCible (int numCible) {
		_state = numCible;
	}

	// Keeps its own z.
	void FixedUpdate () {
		if (_cibles == null || _state < 0 || _state >= _cibles.Length || _cibles[_state] == null)
			return;
		Vector3 cible = new Vector3(_cibles[_state].position.x, _cibles[_state].position.y, transform.position.z);
		transform.position = Vector3.MoveTowards(transform.position, cible, _speed * Time.deltaTime);
	}
}
