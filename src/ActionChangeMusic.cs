/*
 * Cutscene action that switches music through SoundScript. It stops current music when an old
 * track is named and starts the new one. Only after the fade time has elapsed does it hand control
 * back to the cutscene manager. Parameters are copied into fields so the WaitFade coroutine can
 * read them later.
 */
using UnityEngine;
using System.Collections;

public class ActionChangeMusic : MonoBehaviour {

	private int _numCutscene;
	private string _oldMusic;
	private string _newMusic;
	private bool _suite;
	private bool _filterRadio;
	private float _pause;
	private float _fadeTime;
	private float _startTime;

	public void ChangeMusic(string oldMusic = "", string newMusic = "", bool filterRadio = false, float fadeTime = 0, float startTime = 0,bool suite = false, float pause = 0f, int numCutscene = 0) {
		_numCutscene = numCutscene;
		_oldMusic = oldMusic;
		_newMusic = newMusic;
		_suite = suite;
		_pause = pause;
		_fadeTime = fadeTime;
		_filterRadio = filterRadio;
		_startTime = startTime;

		// Any non-empty old name stops all music with the fade, not only that track.
		if(oldMusic != string.Empty) {
			SoundScript.instance.stopAllMusic(_fadeTime);
		}

		if(newMusic != string.Empty) {
			// With filterRadio, the new track starts at the old track's current playback time, so
			// the two stay in step. This needs oldMusic to be a key of tabMusics.
			if (_filterRadio)
				SoundScript.instance.LaunchMusic(_newMusic, _fadeTime, SoundScript.instance.tabMusics[_oldMusic].GetComponent<AudioSource>().time);
			else
			{
				// Without the filter, a track that is already playing is not restarted.
				if (!SoundScript.instance.GetIsPlaying(_newMusic))
				{
					SoundScript.instance.LaunchMusic(_newMusic, _fadeTime, _startTime);
				}
			}
		}
		else {
			// An empty new name clears the recorded playing-music name.
			SoundControl.control.nameMusicPlaying = string.Empty;
		}

		StartCoroutine(WaitFade());
	}

	IEnumerator WaitFade () {
		yield return new WaitForSeconds(_fadeTime);

		if(_suite) {
			StartCoroutine(GameObject.Find("Manager_" + _numCutscene.ToString()).GetComponent<CinematicManager>().WaitPause(_pause, "changemusic"));
		}
	}

	[System.Serializable]
	public class ChangeMusicData : ActionCinematic {

		public string _oldMusic;
		public string _newMusic;
		public float _fadeTime;
		public float _startTime;
		public bool _filterRadio;

        public ChangeMusicData(int numCutscene = 0) : base(0)
        {
            _numCutscene = numCutscene;
        }

        public override void Launch ()
        {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionChangeMusic>().ChangeMusic(_oldMusic, _newMusic, _filterRadio, _fadeTime, _startTime, _suite, _pause, _numCutscene);
		}

	}
}
