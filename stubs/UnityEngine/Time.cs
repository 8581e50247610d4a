// Stand-in for the Unity engine (UnityEngine.Time): frame and fixed-step clocks driven by Host.Step (0.02 s a frame, scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		internal const float frameStep = 0.02f;
		internal static double frameTime, fixedTimeValue, realTime, accumulator;
		internal static float frameDelta;
		internal static bool inFixedStep;
		internal static int frames;
		static float _timeScale = 1f, _fixedDeltaTime = 0.02f;

		public static float deltaTime { get { return inFixedStep ? _fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime { get { return _fixedDeltaTime; } set { _fixedDeltaTime = value > 0f ? value : 0.02f; } }
		public static float time { get { return (float)(inFixedStep ? fixedTimeValue : frameTime); } }
		public static float fixedTime { get { return (float)fixedTimeValue; } }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }
		/// <summary>
		/// Always 0.02 s here, unlike Unity, which measures the real duration of each frame.
		/// </summary>
		public static float unscaledDeltaTime { get { return frameStep; } }
		public static float unscaledTime { get { return (float)realTime; } }
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static int frameCount { get { return frames; } }

		internal static void BeginFrame()
		{
			frames++;
			frameDelta = frameStep * _timeScale;
			frameTime += frameDelta;
			realTime += frameStep;
			accumulator += frameDelta;
		}

		internal static void Reset()
		{
			frameTime = fixedTimeValue = realTime = accumulator = 0;
			frameDelta = 0f;
			inFixedStep = false;
			frames = 0;
			_timeScale = 1f;
			_fixedDeltaTime = 0.02f;
		}
	}
}
