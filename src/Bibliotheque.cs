using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of the level's objects by fixed keys. One per level: the scene fills the parallel
/// arrays, and Awake copies them into the static dictionaries before any Start runs.
/// </summary>
public class Bibliotheque : MonoBehaviour {

	public static Dictionary<string, GameObject> bibliotheque = new Dictionary<string, GameObject>();
	public static Dictionary<string, GameObject[]> bibliothequeTab = new Dictionary<string, GameObject[]>();

	// _keys[i] names _objets[i]; a key without an object is stored as null.
	public string[] _keys;
	public GameObject[] _objets;
	// _keysTab[i] names the direct children of _parentsTab[i]; no parent gives an empty array.
	public string[] _keysTab;
	public GameObject[] _parentsTab;

	private static Bibliotheque current;

	void Awake () {
		current = this;
		Fill();
	}

	void OnDestroy () {
		if (current == this)
			current = null;
	}

	// Empties both dictionaries and fills them again from the level's library.
	public static void refillDictionary () {
		if (current == null)
			current = FindObjectOfType<Bibliotheque>();
		if (current != null)
			current.Fill();
	}

	void Fill () {
		bibliotheque.Clear();
		bibliothequeTab.Clear();

		if (_keys != null) {
			for (int i = 0; i < _keys.Length; i++) {
				GameObject objet = (_objets != null && i < _objets.Length) ? _objets[i] : null;
				bibliotheque[_keys[i]] = objet;
			}
		}

		if (_keysTab != null) {
			for (int i = 0; i < _keysTab.Length; i++) {
				GameObject parent = (_parentsTab != null && i < _parentsTab.Length) ? _parentsTab[i] : null;
				List<GameObject> enfants = new List<GameObject>();
				if (parent != null) {
					foreach (Transform enfant in parent.transform)
						enfants.Add(enfant.gameObject);
				}
				bibliothequeTab[_keysTab[i]] = enfants.ToArray();
			}
		}
	}
}
