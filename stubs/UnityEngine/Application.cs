// Stand-in for the Unity engine (UnityEngine.Application): writable data folders under the temp folder; Quit does nothing.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer }

	public static class Application
	{
		static string Folder(string name)
		{
			string p = Path.Combine(Path.GetTempPath(), "unity-stand-in", name);
			Directory.CreateDirectory(p);
			return p;
		}

		public static string dataPath { get { return Folder("Data"); } }
		public static string persistentDataPath { get { return Folder("Persistent"); } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void Quit() { }
	}
}
