// The start: the host's part. It loads one level built as its scene would be, presses the keys
// given at the frames given, runs the frames asked for and prints what happens.
// Usage: dotnet run --project examples -- [--frames N] [--every N] [KEY@FRAME ...]
// Example: dotnet run --project examples -- --frames 400 RightArrow@20 Space@60
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		// Defaults: 300 frames, a report every 10th frame.
		int frames = 300, every = 10;
		List<KeyValuePair<int, KeyCode>> presses = new List<KeyValuePair<int, KeyCode>>();
		for (int i = 0; i < args.Length; i++)
		{
			// The option's value is the next argument, which the loop then skips.
			if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else if (args[i] == "--every") every = int.Parse(args[++i]);
			else
			{
				string[] part = args[i].Split('@');
				KeyCode key;
				int at;
				if (part.Length != 2 || !Enum.TryParse(part[0], out key) || !int.TryParse(part[1], out at))
				{
					Console.Error.WriteLine("bad argument '" + args[i] + "': expected --frames N, --every N or KEY@FRAME (e.g. RightArrow@20)");
					// Exit code 2 for any argument that is neither an option nor KEY@FRAME with a
					// known key and an integer frame.
					return 2;
				}
				// Several presses may share a frame; each is tapped.
				presses.Add(new KeyValuePair<int, KeyCode>(at, key));
			}
		}

		Host.Reset();
		// Subscribed before loading so the first level's load is printed too.
		Host.SceneLoaded += name => Console.WriteLine("frame " + Host.frame + ": scene \"" + name + "\" loaded");
		Level.Load("level1_2");
		// Sources heard playing: a sound is printed when it starts and dropped when it stops, so a
		// replay prints again.
		HashSet<AudioSource> playing = new HashSet<AudioSource>();
		for (int f = 1; f <= frames; f++)
		{
			foreach (KeyValuePair<int, KeyCode> press in presses)
				if (press.Key == f)
				{
					Host.Tap(press.Value);
					Console.WriteLine("frame " + f + ": key " + press.Value);
				}
			// This frame's taps come before the step that reads them.
			Host.Step();
			if (SoundScript.instance != null)
				foreach (AudioSource source in SoundScript.instance.GetComponentsInChildren<AudioSource>())
				{
					if (source.isPlaying && playing.Add(source))
						Console.WriteLine("frame " + f + ": sound \"" + source.name + "\"");
					else if (!source.isPlaying)
						playing.Remove(source);
				}
			// With every 10, reports fall on frames 10, 20, 30 and so on.
			if (f % every == 0) Report(f);
		}
		return 0;
	}

	static void Report(int f)
	{
		GameObject hero = GameObject.Find("vridniX");
		// No hero is found after a scene without one, so only the scene's name is printed.
		if (hero == null)
		{
			Console.WriteLine("frame " + f + ": scene \"" + SceneManager.GetActiveScene().name + "\", no hero");
			return;
		}
		CharacterControllerScript chara = hero.GetComponent<CharacterControllerScript>();
		Vector3 p = hero.transform.position;
		// Zero velocity when the hero has no Rigidbody2D.
		Vector2 v = hero.GetComponent<Rigidbody2D>() != null ? hero.GetComponent<Rigidbody2D>().velocity : Vector2.zero;
		Animator anim = chara.anim;
		Console.WriteLine(string.Format("frame {0}: hero at ({1:0.00}, {2:0.00}) velocity ({3:0.00}, {4:0.00}) depart={5} ground={6} dead={7} ended={8}",
			f, p.x, p.y, v.x, v.y, chara.depart, anim != null && anim.GetBool("Ground"),
			Level.current.gc != null && Level.current.gc.getCharaIsDead(), chara.getIsEnded()));
	}
}
