// Stand-in for the Unity engine (core internals): the object registry, script messages by name, awakening, destruction and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		internal static int buildDepth, immediate;
		internal static bool inFrame;

		// Awake waits while the host builds, and for objects the host makes outside a frame (until Build ends or the next Step).
		static bool Deferring { get { return buildDepth > 0 || (!inFrame && immediate == 0); } }

		internal static IEnumerable<GameObject> AllObjects()
		{
			List<GameObject> r = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects) if (!go.destroyed && !go.isAsset) r.Add(go);
			return r;
		}
		internal static bool IsAsset(GameObject go) { return !ReferenceEquals(go, null) && go.isAsset; }
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			pendingDestroy.Clear();
			buildDepth = immediate = 0;
			inFrame = false;
		}

		// ---- messages ----
		static MethodInfo Find(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > 1) continue;
					if (found == null || (n == 1) == withArg) found = m;
				}
			methods[key] = found;
			return found;
		}

		/// <summary>
		/// Prints the exception type, its message and at most one line of the stack trace, whereas
		/// Unity logs the whole exception with its full trace.
		/// </summary>
		internal static void Report(Exception e, Object where, string what)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string owner = ReferenceEquals(where, null) ? "" : where.GetType().Name + " on '" + where.name + "'";
			Console.WriteLine("Exception in " + owner + " (" + what + "): " + e.GetType().Name + ": " + e.Message);
			foreach (string line in (e.StackTrace ?? "").Split('\n'))
				if (line.Contains(" in ") || line.Contains("at ")) { Console.WriteLine("  " + line.Trim()); break; }
		}

		internal static void Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name, arg != null);
			if (m == null) return;
			try { m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null); }
			catch (Exception e) { Report(e, mb, name); }
		}
		static void Call(MonoBehaviour mb, string name) { Send(mb, name, null); }

		static void Wake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Call(mb, "Awake");
		}
		static void Enable(MonoBehaviour mb)
		{
			if (mb.onEnableDone || !mb.awoken || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
			mb.onEnableDone = true;
			Call(mb, "OnEnable");
		}
		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableDone) return;
			mb.onEnableDone = false;
			Call(mb, "OnDisable");
		}

		static List<GameObject> Subtree(GameObject root, bool activeOnly)
		{
			List<GameObject> r = new List<GameObject>();
			Walk(root.transform, activeOnly, r, true);
			return r;
		}
		static void Walk(Transform t, bool activeOnly, List<GameObject> r, bool isRoot)
		{
			if (!isRoot && activeOnly && !t.gameObject.activeSelfValue) return;
			r.Add(t.gameObject);
			foreach (Transform c in t.children) Walk(c, activeOnly, r, false);
		}
		static List<MonoBehaviour> Scripts(IEnumerable<GameObject> gos)
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject go in gos) foreach (Component c in go.components) if (c is MonoBehaviour mb) r.Add(mb);
			return r;
		}

		// AddComponent: Awake then OnEnable at once, unless deferred.
		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || Deferring || c.gameObject.isAsset) return;
			immediate++;
			try { Wake(mb); Enable(mb); } finally { immediate--; }
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.gameObject == null || mb.gameObject.isAsset || !mb.awoken) return;
			if (mb.enabled) Enable(mb); else Disable(mb);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelfValue == value) return;
			bool was = go.activeInHierarchy;
			go.activeSelfValue = value;
			HierarchyActiveChanged(go, was);
		}

		internal static void HierarchyActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || go.isAsset || go.destroyed) return;
			List<MonoBehaviour> scripts = Scripts(Subtree(go, true));
			if (now)
			{
				if (Deferring) { foreach (MonoBehaviour mb in scripts) Enable(mb); return; }
				immediate++;
				try { foreach (MonoBehaviour mb in scripts) { Wake(mb); Enable(mb); } } finally { immediate--; }
			}
			else foreach (MonoBehaviour mb in scripts) { Disable(mb); Coroutines.StopAll(mb); }
		}

		// Every pending Awake, then every pending OnEnable, of the live active objects.
		internal static void Flush()
		{
			immediate++;
			try
			{
				// Every pending script is woken before any of them gets OnEnable. Unity calls each
				// script's OnEnable right after that script's own Awake, so here an OnEnable can
				// already see scripts that Unity would not yet have woken.
				foreach (MonoBehaviour mb in Scripts(AllObjects())) if (!mb.awoken) Wake(mb);
				foreach (MonoBehaviour mb in Scripts(AllObjects())) Enable(mb);
			}
			finally { immediate--; }
		}

		internal static void StartPending()
		{
			foreach (MonoBehaviour mb in Scripts(AllObjects()))
				if (mb.awoken && !mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					mb.started = true;
					Call(mb, "Start");
				}
		}

		internal static void Broadcast(string name)
		{
			foreach (MonoBehaviour mb in Scripts(AllObjects()))
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, name);
		}

		internal static void PostRender()
		{
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				bool camera = false;
				foreach (Component c in go.components) if (c is Camera && (!(c is Behaviour b) || b.enabled)) camera = true;
				if (!camera) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.enabled && go.activeInHierarchy) Call(mb, "OnPostRender");
			}
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float t) { pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.frameTime + t)); }

		internal static void ProcessDestroys()
		{
			List<Object> due = new List<Object>();
			pendingDestroy.RemoveAll(p => { if (p.Value <= Time.frameTime + 1e-5) { due.Add(p.Key); return true; } return false; });
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.isAsset) { Debug.LogError("Destroying assets is not permitted: " + go.name); return; }
				bool was = go.activeInHierarchy;
				List<GameObject> nodes = Subtree(go, false);
				List<MonoBehaviour> scripts = Scripts(nodes);
				if (was) foreach (MonoBehaviour mb in scripts) Disable(mb);
				foreach (MonoBehaviour mb in scripts) if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				foreach (GameObject n in nodes)
				{
					foreach (Component c in n.components) { c.destroyed = true; if (c is MonoBehaviour mb) Coroutines.StopAll(mb); }
					n.destroyed = true;
					objects.Remove(n);
				}
				Transform p = go.transform.parentInternal;
				if (p != null) p.children.Remove(go.transform);
			}
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
					Coroutines.StopAll(mb);
				}
				if (c.gameObject != null) c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		internal static void LoadSceneNow(string name)
		{
			UnityEngine.SceneManagement.SceneManager.pending = null;
			foreach (GameObject go in AllObjects())
				if (!go.destroyed && go.transform.parentInternal == null && !go.keepOnLoad) DestroyNow(go);
			pendingDestroy.RemoveAll(p => p.Key.destroyed);
			UnityEngine.SceneManagement.SceneManager.activeName = name;
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = original.ShallowClone();
				copy.destroyed = false; copy.keepOnLoad = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>(map);
			foreach (KeyValuePair<object, object> p in pairs)
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
			root.name = src.name + "(Clone)";
			root.transform.position = position ?? src.transform.position;
			root.transform.rotation = rotation ?? src.transform.rotation;
			if (buildDepth == 0 && root.activeInHierarchy)
			{
				immediate++;
				try { foreach (MonoBehaviour mb in Scripts(Subtree(root, true))) { Wake(mb); Enable(mb); } } finally { immediate--; }
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name);
			map[src] = g;
			map[src.transform] = g.transform;
			g.layer = src.layer;
			g.tag = src.tag;
			g.activeSelfValue = src.activeSelfValue;
			g.transform.CopyLocalPose(src.transform);
			if (parent != null) { g.transform.parentInternal = parent; parent.children.Add(g.transform); }
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.Attach(g);
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static bool IsCore(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object); }

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] r;
			if (fields.TryGetValue(type, out r)) return r;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					list.Add(f);
			return fields[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			// Copies every instance field, including private and non-serialized ones, whereas
			// Unity's Instantiate carries over only serialized fields and leaves the rest at their
			// initial values.
			foreach (FieldInfo f in FieldsOf(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
			if (src is Behaviour b) ((Behaviour)dst).enabledValue = b.enabledValue;
		}

		// References into the original tree lead to the clone; arrays, lists and serializable data are copied.
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object r;
			if (map.TryGetValue(v, out r)) return r;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array na = (Array)a.Clone();
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) nl.Add(Remap(x, map));
				return nl;
			}
			// Other generic collections, such as dictionaries, are copied through a constructor
			// that takes the original. Unity does not serialize dictionaries, so in a Unity clone
			// such a field keeps its initial value.
			if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
			{
				try { return Activator.CreateInstance(t, v); } catch (Exception) { return v; }
			}
			if (t.IsSerializable && !(v is Delegate) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				// Recording the copy here means a serializable object reached from two fields
				// stays one shared copy in the clone. Unity's serialization without
				// SerializeReference gives each field its own separate copy.
				map[v] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Remap(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
	}
}
