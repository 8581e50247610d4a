// Stand-in for the Unity engine (UnityEngine.AudioClip, AudioSource, AudioListener): playing state held; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public int frequency = 44100;
		public int channels = 1;
		public int samples { get { return (int)(length * frequency); } }

		public AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name; c.channels = channels; c.frequency = frequency;
			c.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return c;
		}
	}

	// The playing time advances with unscaled frame time; a clip that is not looped ends after its length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float panStereo;
		bool playing;
		bool paused;
		float offset, startedAt;

		// Stand-in only: what PlayOneShot received last, and how many times it ran.
		public AudioClip lastOneShot;
		public int oneShotCount;

		public float time
		{
			get { return playing ? offset + (Time.unscaledTime - startedAt) * pitch : offset; }
			set { offset = value; startedAt = Time.unscaledTime; }
		}

		bool ended { get { return !loop && clip != null && clip.length > 0f && time >= clip.length; } }

		public bool isPlaying { get { return playing && !ended && isActiveAndEnabled; } }

		// Disabling the source stops it.
		public override bool enabled { get { return base.enabled; } set { base.enabled = value; if (!value) { playing = false; paused = false; } } }

		public void Play() { if (playing && ended) offset = 0f; else offset = time; startedAt = Time.unscaledTime; playing = true; paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { playing = false; paused = false; offset = 0f; }
		public void Pause() { if (playing) { offset = time; playing = false; paused = true; } }
		public void UnPause() { if (paused) { startedAt = Time.unscaledTime; playing = true; paused = false; } }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; oneShotCount++; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
