// Shared test set-up: a clean engine and game state before each test, and small helpers.
using System;
using System.IO;
using UnityEngine;

public abstract class Kit : IDisposable
{
	protected Kit()
	{
		Host.Reset();
		SwitchController.interrupteurs.Clear();
		Bibliotheque.bibliotheque.Clear();
		Bibliotheque.bibliothequeTab.Clear();
		GameController.end = GameController.rotationNow = GameController.echap = false;
		File.Delete(Path.Combine(Application.persistentDataPath, "save.json"));
	}

	public void Dispose() { Host.Reset(); }

	// Steps frames until the condition holds; false if it never does within the limit.
	protected static bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return true;
			Host.Step();
		}
		return condition();
	}

	// Puts a trigger collider object at a position and lets the physics send the messages.
	protected static void MoveTo(GameObject go, float x, float y, int frames = 2)
	{
		go.transform.position = new Vector3(x, y, go.transform.position.z);
		Host.Run(frames);
	}

	protected static bool Playing(string sound)
	{
		Transform t = SoundScript.instance.transform.Find(sound);
		return t != null && t.GetComponent<AudioSource>().isPlaying;
	}
}
