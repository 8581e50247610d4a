// Stand-in for the Unity engine (UnityEngine.Camera, UnityEngine.Screen): camera settings held as state; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public float depth;
		public int cullingMask = -1;

		/// <summary>
		/// Computed from the Screen size and rect, and read-only in this stub, unlike Unity, where
		/// aspect can also be set.
		/// </summary>
		public float aspect { get { return rect.height == 0f ? 0f : Screen.width * rect.width / (Screen.height * rect.height); } }

		// The first enabled Camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllObjects())
				{
					if (go == null || !go.activeInHierarchy || go.tag != "MainCamera") continue;
					foreach (Camera c in go.GetComponents<Camera>())
						if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}
}
