// Stand-in for the Unity engine (UnityEngine.Behaviour, UnityEngine.MonoBehaviour): enabled state, script messages and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool _enabled = true;

		public virtual bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
		internal bool enabledValue { get { return _enabled; } set { _enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableDone;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine, null); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, null, routine); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public static void print(object message) { Debug.Log(message); }
	}
}
