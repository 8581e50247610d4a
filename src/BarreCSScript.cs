using UnityEngine;

/// <summary>
/// Letterbox bars of the cutscenes. The bars are placed out of view in the scene; on GoAppear the
/// top bar slides down and the bottom bar up by _hauteur, and GoDisappear slides them back.
/// </summary>
public class BarreCSScript : MonoBehaviour {

	public static BarreCSScript instance;

	public Transform _barreHaut;
	public Transform _barreBas;
	public float _hauteur = 1f;		// distance each bar slides
	public float _vitesse = 4f;		// units per second

	public bool _visible;

	private Vector3 _posHaut;		// hidden positions, as placed in the scene
	private Vector3 _posBas;

	void Awake () {
		instance = this;
		_posHaut = _barreHaut.localPosition;
		_posBas = _barreBas.localPosition;
	}

	void OnDestroy () {
		if(instance == this) {
			instance = null;
		}
	}

	void Update () {
		Vector3 cibleHaut = _posHaut;
		Vector3 cibleBas = _posBas;

		if(_visible) {
			cibleHaut += Vector3.down * _hauteur;
			cibleBas += Vector3.up * _hauteur;
		}

		_barreHaut.localPosition = Vector3.MoveTowards(_barreHaut.localPosition, cibleHaut, _vitesse * Time.deltaTime);
		_barreBas.localPosition = Vector3.MoveTowards(_barreBas.localPosition, cibleBas, _vitesse * Time.deltaTime);
	}

	// The bars come in (nothing happens in a scene without bars).
	public static void GoAppear () {
		if(instance != null) {
			instance._visible = true;
		}
	}

	// The bars go away.
	public static void GoDisappear () {
		if(instance != null) {
			instance._visible = false;
		}
	}
}
