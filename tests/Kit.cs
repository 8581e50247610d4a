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

	// Turns a built scene's hero into the flashback hero (CharacterSecondScript, with an fxFly, a mouth sprite, no CrushDetect).
	protected static CharacterSecondScript Flashback(Level.Scene x)
	{
		UnityEngine.Object.DestroyImmediate(x.chara);
		UnityEngine.Object.DestroyImmediate(x.hero.GetComponentInChildren<CrushDetect>());
		x.hero.GetComponentsInChildren<Transform>()[1].gameObject.AddComponent<SpriteRenderer>();
		x.gc.flashback = true;
		CharacterSecondScript second = x.hero.AddComponent<CharacterSecondScript>();
		second.controlOK = true;
		second.groundRadius = 0.1f;
		second.whatIsGround = 1 << Level.GroundLayer;
		second.whatIsWall = 1 << Level.WallLayer;
		second.lengthRay = 0.3f;
		second.waitEnd = 0.02f;
		second.fxFly = Level.Obj("FxFly");
		second.fxFly.AddComponent<ParticleSystem>();
		return second;
	}

	// An object with a box collider (a trigger unless told otherwise) when a size is given.
	protected static GameObject O(string name, GameObject parent, float x, float y, float w = 0f, float h = 0f, bool trigger = true)
	{
		GameObject go = Level.Obj(name, parent, x, y);
		if (w > 0f) Level.Box(go, w, h, trigger);
		return go;
	}

	protected static Rigidbody2D Body(GameObject go, RigidbodyType2D type = RigidbodyType2D.Dynamic, float gravity = 1f)
	{
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.bodyType = type;
		rb.gravityScale = gravity;
		return rb;
	}
}
