// Stand-in for the Unity engine (UnityEngine.GameObject): an object of the scene with its components, tag, layer and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool activeSelfValue = true;
		readonly Transform _transform;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform.Attach(this);
			components.Add(_transform);
			Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return _tag == t; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parentInternal) if (!t.gameObject.activeSelfValue) return false;
				return !destroyed;
			}
		}
		public void SetActive(bool value) { Engine.SetActive(this, value); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in components) if (c is T t) r.Add(t);
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> r = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(_transform, includeInactive, r, false);
			return r.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			List<T> r = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(_transform, includeInactive, r, true);
			return r.Count > 0 ? r[0] : default(T);
		}
		static bool Collect<T>(Transform t, bool inactive, List<T> r, bool first)
		{
			if (!inactive && !t.gameObject.activeSelfValue) return false;
			foreach (Component c in t.gameObject.components)
				if (c is T x) { r.Add(x); if (first) return true; }
			foreach (Transform ch in t.children) if (Collect(ch, inactive, r, first)) return true;
			return false;
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t.parentInternal)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components) if (c is T x) return x;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			// Names are compared whole, so a name containing '/' only finds an object literally
			// named that way, unlike Unity, which reads it as a path through the hierarchy.
			foreach (GameObject go in Engine.AllObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just finds nothing here and gives null, unlike Unity, which
		/// throws a UnityException for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.AllObjects()) if (go._tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in Engine.AllObjects()) if (go._tag == tag && go.activeInHierarchy) r.Add(go);
			return r.ToArray();
		}

		internal void SendMessageInternal(string method, object arg)
		{
			if (!activeInHierarchy || isAsset) return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && activeInHierarchy) Engine.Send(mb, method, arg);
		}
	}
}
