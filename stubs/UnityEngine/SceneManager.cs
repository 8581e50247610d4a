// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager, Scene): scene switch at the end of the frame, through the host's scene builders.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string activeName = "";
		internal static string pending;

		public static Scene GetActiveScene() { return new Scene { name = activeName }; }
		public static void LoadScene(string sceneName) { pending = sceneName; }
	}
}
