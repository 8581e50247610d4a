// Stand-in for the Unity engine (UnityEngine.Input): a keyboard the host presses and releases; Down/Up hold for the frame of the change only.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		internal static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
		internal static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
		internal static void Tap(KeyCode key) { Press(key); tapped.Add(key); }

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in tapped) Release(k);
			tapped.Clear();
		}

		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); tapped.Clear(); }
	}
}
