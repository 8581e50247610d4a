using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the level's sounds and musics by name. Each one is a child object named after it with an
/// AudioSource; musics also carry a SoundFile, which does their fades. A name the level does not
/// hold is ignored. The musics playing when the level ends go on in the next level.
/// </summary>
public class SoundScript : MonoBehaviour {

	public static SoundScript instance;

	public Dictionary<string, GameObject> tabMusics = new Dictionary<string, GameObject>();
	private Dictionary<string, AudioSource> tabSounds = new Dictionary<string, AudioSource>();

	// Musics launched and not stopped since.
	private List<string> musicsOn = new List<string>();

	// Musics to take over from the previous level, with their playing time.
	private static Dictionary<string, float> musicsCarried = new Dictionary<string, float>();

	void Awake () {
		instance = this;

		// Children with a SoundFile are musics, the others sounds.
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true)) {
			if (source.gameObject == gameObject)
				continue;
			source.playOnAwake = false;
			if (source.GetComponent<SoundFile>() != null)
				tabMusics[source.gameObject.name] = source.gameObject;
			else
				tabSounds[source.gameObject.name] = source;
		}

		// Each level starts at the player's volumes.
		if (SoundControl.control != null) {
			SoundControl.control.setVolumeCinematicMusic(SoundControl.control.volumeMusic);
			SoundControl.control.setVolumeCinematicFX(SoundControl.control.volumeFX);
		}
	}

	void Start () {
		foreach (KeyValuePair<string, float> music in musicsCarried) {
			if (tabMusics.ContainsKey(music.Key) && !GetIsPlaying(music.Key))
				LaunchMusic(music.Key, 0f, music.Value);
		}
		musicsCarried.Clear();
	}

	void OnDestroy () {
		// The musics still on go on in the next level.
		musicsCarried.Clear();
		foreach (string name in musicsOn) {
			GameObject music = tabMusics[name];
			if (music != null)
				musicsCarried[name] = music.GetComponent<AudioSource>().time;
		}
		if (instance == this)
			instance = null;
	}

	// volume -1 is the effects volume; delay in seconds.
	public void PlaySound (string name, float volume = -1f, float delay = 0f) {
		AudioSource source;
		if (name == null || !tabSounds.TryGetValue(name, out source) || source == null)
			return;
		// A sound already playing is not started again.
		if (source.isPlaying)
			return;
		source.volume = volume < 0f ? VolumeFX() : volume;
		if (delay > 0f)
			source.PlayDelayed(delay);
		else
			source.Play();
	}

	public void StopSound (string name, float fade = 0f) {
		AudioSource source;
		if (name == null || !tabSounds.TryGetValue(name, out source) || source == null)
			return;
		if (fade > 0f && source.isPlaying)
			StartCoroutine(FadeOutSound(source, fade));
		else
			source.Stop();
	}

	IEnumerator FadeOutSound (AudioSource source, float fade) {
		float step = source.volume / fade;
		while (source != null && source.isPlaying && source.volume > 0f) {
			source.volume = Mathf.Max(0f, source.volume - step * Time.unscaledDeltaTime);
			yield return null;
		}
		if (source != null)
			source.Stop();
	}

	// Starts the music at startTime, fading in over fade seconds.
	public void LaunchMusic (string name, float fade, float startTime = 0f) {
		if (name == null || !tabMusics.ContainsKey(name) || tabMusics[name] == null)
			return;
		GameObject music = tabMusics[name];
		AudioSource source = music.GetComponent<AudioSource>();
		if (!source.isPlaying) {
			source.volume = 0f;
			source.time = startTime;
			source.Play();
		}
		music.GetComponent<SoundFile>().FadeIn(fade, VolumeMusic());
		if (!musicsOn.Contains(name))
			musicsOn.Add(name);
		if (SoundControl.control != null)
			SoundControl.control.nameMusicPlaying = name;
	}

	public void stopMusic (string name, float fade = 1f) {
		if (name == null || !tabMusics.ContainsKey(name) || tabMusics[name] == null)
			return;
		musicsOn.Remove(name);
		FadeOutMusic(tabMusics[name], fade);
	}

	public void stopAllMusic (float fade) {
		musicsOn.Clear();
		foreach (GameObject music in tabMusics.Values) {
			if (music != null && music.GetComponent<AudioSource>().isPlaying)
				FadeOutMusic(music, fade);
		}
	}

	void FadeOutMusic (GameObject music, float fade) {
		AudioSource source = music.GetComponent<AudioSource>();
		if (!source.isPlaying)
			return;
		if (fade > 0f)
			music.GetComponent<SoundFile>().FadeOut(fade);
		else {
			// No fade: silent and stopped at once.
			music.GetComponent<SoundFile>().FadeOut(0f);
			source.Stop();
		}
	}

	public bool GetIsPlaying (string name) {
		if (name == null)
			return false;
		if (tabMusics.ContainsKey(name))
			return tabMusics[name] != null && tabMusics[name].GetComponent<AudioSource>().isPlaying;
		AudioSource source;
		if (tabSounds.TryGetValue(name, out source))
			return source != null && source.isPlaying;
		return false;
	}

	// Applies the current music volume to the musics playing (type 0, the musics).
	public void UpdateVolume (int type) {
		if (type == 0) {
			foreach (string name in musicsOn) {
				GameObject music = tabMusics[name];
				if (music != null && music.GetComponent<AudioSource>().isPlaying)
					music.GetComponent<SoundFile>().FadeIn(0f, VolumeMusic());
			}
		}
	}

	// Musics play at half the music volume, as SoundFile does for them.
	float VolumeMusic () {
		return SoundControl.control != null ? SoundControl.control.getVolumeCinematicMusic() / 2f : 0.5f;
	}

	float VolumeFX () {
		return SoundControl.control != null ? SoundControl.control.getVolumeCinematicFX() : 1f;
	}
}
