// Stand-in for the Unity engine (UnityEngine.Resources): Load returns what the host registered at that path, else null.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static Dictionary<string, Object> table = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object o;
			return path != null && table.TryGetValue(path, out o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}
}
