using UnityEngine;

/// <summary>
/// A dialogue's speakers: _noms[i] names the object _speakers[i].
/// </summary>
public class DialogManager : MonoBehaviour {

	public string[] _noms;
	public GameObject[] _speakers;

	// Points every line of that speaker at the new object.
	public void setTab (string speaker, GameObject obj) {
		for (int i = 0; i < _noms.Length; i++) {
			if (_noms[i] == speaker)
				_speakers[i] = obj;
		}
	}
}
