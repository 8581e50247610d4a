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

	// Time does not advance; Stop rewinds to 0, Pause keeps the position, and Play starts at `time`.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;
		public float spatialBlend;
		public float panStereo;
		bool playing;
		bool paused;

		// Stand-in only: what PlayOneShot received last, and how many times it ran.
		public AudioClip lastOneShot;
		public int oneShotCount;

		public bool isPlaying { get { return playing && isActiveAndEnabled; } }

		// Disabling the source stops it.
		public override bool enabled { get { return base.enabled; } set { base.enabled = value; if (!value) { playing = false; paused = false; } } }

		public void Play() { playing = true; paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { playing = false; paused = false; time = 0f; }
		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void UnPause() { if (paused) { playing = true; paused = false; } }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; oneShotCount++; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
