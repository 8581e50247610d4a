using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Curtain between levels, kept across scenes: it covers the screen and loads the next level,
/// then the new level reveals it again, or drops it at once if the level reveals itself.
/// </summary>
public class TransitionJaugeScript : MonoBehaviour {

	public static TransitionJaugeScript instance;

	public CanvasGroup _jauge;
	public float _durationIn = 0.75f;
	public float _durationOut = 0.75f;

	private bool goFadeIn = false;
	private bool goFadeOut = false;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
			if (_jauge == null)
				_jauge = GetComponent<CanvasGroup>();
			_jauge.alpha = 0f;
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}

	// The new level starts covered; StartTransition then reveals it.
	public static void GoFadeIn () {
		instance.goFadeIn = true;
		instance._jauge.alpha = 1f;
	}

	// Reveals the level, run by the level's GameController. A fade-out stops it.
	public static IEnumerator StartTransition () {
		TransitionJaugeScript jauge = instance;
		while (jauge != null && jauge.goFadeIn && !jauge.goFadeOut && jauge._jauge.alpha > 0f) {
			jauge._jauge.alpha = Mathf.Max(0f, jauge._jauge.alpha - Time.unscaledDeltaTime / jauge._durationIn);
			yield return null;
		}
		if (jauge != null)
			jauge.goFadeIn = false;
	}

	// Covers the screen, then loads sceneName.
	public static void GoFadeOut (string sceneName) {
		if (instance.goFadeOut)
			return;
		instance.goFadeOut = true;
		instance.goFadeIn = false;
		instance.StartCoroutine(instance.FadeOutAndLoad(sceneName));
	}

	IEnumerator FadeOutAndLoad (string sceneName) {
		while (_jauge.alpha < 1f) {
			_jauge.alpha = Mathf.Min(1f, _jauge.alpha + Time.unscaledDeltaTime / _durationOut);
			yield return null;
		}
		// The flag drops before the new scene starts, so that its GameController can reveal it.
		goFadeOut = false;
		SceneManager.LoadScene(sceneName);
		// Once the new level has started: if it did not ask for the reveal, its own camera fade shows it.
		yield return null;
		if (!goFadeIn)
			_jauge.alpha = 0f;
	}

	public bool GetGoFadeIn () {
		return goFadeIn;
	}

	public bool GetGoFadeOut () {
		return goFadeOut;
	}
}
