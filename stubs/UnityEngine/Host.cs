// Stand-in for the Unity engine (the host's part): builds scenes, registers resources, runs frames and presses keys; used by the start and the tests.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		public static event Action<string> SceneLoaded;
		public static int frame { get { return Time.frameCount; } }

		public static void Reset()
		{
			Engine.Reset();
			Coroutines.Reset();
			scenes.Clear();
			Resources.table.Clear();
			Input.Reset();
			Time.Reset();
			SceneManager.activeName = "";
			SceneManager.pending = null;
			SceneLoaded = null;
			Physics2D.ResetInternal();
			Random.InitState(0);
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void RegisterResource(string path, Object asset)
		{
			Resources.table[path] = asset;
			if (asset is GameObject go)
			{
				if (go.transform.parentInternal != null) { go.transform.parentInternal.children.Remove(go.transform); go.transform.parentInternal = null; }
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.isAsset = true;
			}
		}

		public static void Build(Action build)
		{
			Engine.buildDepth++;
			try { build(); }
			finally { Engine.buildDepth--; }
			if (Engine.buildDepth == 0) Engine.Flush();
		}

		public static void LoadScene(string name)
		{
			Engine.LoadSceneNow(name);
			Action build;
			if (scenes.TryGetValue(name, out build)) Build(build);
			if (SceneLoaded != null) SceneLoaded(name);
		}

		public static void Step()
		{
			bool outer = !Engine.inFrame;
			Engine.inFrame = true;
			try
			{
				Time.BeginFrame();
				Engine.Flush();
				Engine.StartPending();
				while (Time.accumulator + 1e-6 >= Time.fixedDeltaTime)
				{
					Time.accumulator -= Time.fixedDeltaTime;
					Time.fixedTimeValue += Time.fixedDeltaTime;
					Time.inFixedStep = true;
					try
					{
						Engine.Broadcast("FixedUpdate");
						Physics2D.Simulate(Time.fixedDeltaTime);
						Coroutines.Run(Coroutine.Wait.Fixed);
					}
					finally { Time.inFixedStep = false; }
					Engine.StartPending();
				}
				Engine.Broadcast("Update");
				Coroutines.Run(Coroutine.Wait.Frame);
				Engine.Broadcast("LateUpdate");
				Engine.PostRender();
				Coroutines.Run(Coroutine.Wait.EndOfFrame);
				Engine.ProcessDestroys();
				if (SceneManager.pending != null) LoadScene(SceneManager.pending);
			}
			finally
			{
				if (outer) Engine.inFrame = false;
				Input.EndFrame();
			}
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
		public static void RunSeconds(float seconds) { Run((int)Math.Ceiling(seconds / Time.frameStep - 1e-6)); }

		public static void Press(KeyCode key) { Input.Press(key); }
		public static void Release(KeyCode key) { Input.Release(key); }
		public static void Tap(KeyCode key) { Input.Tap(key); }
	}
}
