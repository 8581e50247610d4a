/*
 * Exercises level objects either inside a loaded level1_2 scene or in a bare host build: shuttling
 * and one-way platforms, breaking floors, the fleeing Spidi and carried creatures, the scream,
 * painting, sound fades, the leaderboard client and the capture tool. Each test builds its objects
 * in a setup callback and keeps references through captured locals. It then advances the
 * simulation with Host stepping helpers and asserts on positions, flags and components. Expected
 * numbers come from step counts, speeds and timers, so changing any of them in the tested
 * components shifts these assertions. The leaderboard test talks to a local ScoresServer and polls
 * with real sleeps.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class ObjectTests : Kit
{
	/// <summary>
	/// Loads level1_2 with the test's setup callback and then advances one step, so the added
	/// components have already run a frame before any assertion; the platform position check below
	/// counts this step.
	/// </summary>
	static Level.Scene Load(Action<Level.Scene> extra)
	{
		Level.Scene s = Level.Load("level1_2", extra: extra);
		Host.Step();
		return s;
	}

	[Fact]
	public void PlatformsShuttleAndOneWayPlatformsLetATrogogluxBodyRise()
	{
		MovingPlatform p = null;
		GameObject body = null, platform = null, pass = null;
		Load(s =>
		{
			GameObject rail = O("Rail", null, 0f, 10f);
			O("A", rail, 0f, 10f);
			O("B", rail, 3f, 10f);
			// The platform starts at x 1, between A at 0 and B at 3, and moves 0.03 each step.
			p = O("Plateforme", rail, 1f, 10f).AddComponent<MovingPlatform>();
			p.speed = 0.03f;
			platform = Level.Solid("Passerelle", null, 40f, 5f, 3f, 0.2f, Level.GroundLayer);
			pass = O("Passage", platform, 40f, 5f, 3f, 0.6f);
			pass.layer = 28;
			body = Level.Obj("Trog", null, 40f, 3f, null, 12);
			Body(body, RigidbodyType2D.Kinematic);
			Level.Box(body, 0.8f, 0.8f);
			body.AddComponent<BodyTrogoglux>().groundCheck = O("Pieds", body, 40f, 2.6f).transform;
		});
		// After the load step the platform is already in state -2 and is heading toward A.
		Assert.Equal(-2, p.state);
		Host.Step();
		// Two steps at 0.03 each, the one in Load and this one, take x from 1 to 0.94.
		Assert.Equal(0.94f, p.transform.position.x, 4);
		// The platform turns around 0.03 short of each end: it switches to state 2 at x 0.03 and
		// back to -2 at x 2.97.
		Assert.True(RunUntil(() => p.state == 2, 40));
		Assert.Equal(0.03f, p.transform.position.x, 4);
		Assert.True(RunUntil(() => p.state == -2, 120));
		Assert.Equal(2.97f, p.transform.position.x, 4);

		// The body starts at y 3 and still collides with the platform; it is ignored while the
		// body is at 4.6, under the platform, and counts again once the body is above it at 5.6.
		Assert.True(Physics2D.GetIgnoreLayerCollision(12, 23));
		Collider2D bc = body.GetComponent<Collider2D>(), pc = platform.GetComponent<Collider2D>();
		Assert.False(Physics2D.GetIgnoreCollision(bc, pc));
		MoveTo(body, 40f, 4.6f);
		Assert.True(Physics2D.GetIgnoreCollision(bc, pc));
		MoveTo(body, 40f, 5.6f);
		Assert.False(Physics2D.GetIgnoreCollision(bc, pc));
	}

	[Fact]
	public void ABreakingFloorKillsAHeroWhoStaysAndAbsorbsCrawlers()
	{
		Breakable br = null;
		GameObject zone = null, rampant = null;
		Level.Scene s = Load(sc =>
		{
			// The zone child carries the kill trigger, and the crawler is registered in
			// listRampant before the floor reacts.
			br = O("Fragile", null, 8f, 0.5f).AddComponent<Breakable>();
			zone = O("Zone", br.gameObject, 8f, 0.5f, 2f, 1f);
			zone.AddComponent<TriggerKillsBreakable>();
			O("Visuel", br.gameObject, 8f, 0.5f);
			rampant = Level.Obj("Rampant", null, 30f, 5f, "Rampant");
			Body(rampant, RigidbodyType2D.Kinematic);
			Level.Box(rampant, 0.4f, 0.4f, true);
			rampant.AddComponent<Enemy2Script>();
			br.listRampant.Add(rampant);
		});
		// Moving the crawler into the zone removes it from listRampant, puts the zone on layer 25,
		// disables the crawler's collider and destroys it within 0.55 s.
		MoveTo(rampant, 8f, 0.5f, 2);
		Assert.Empty(br.listRampant);
		Assert.Equal(25, zone.layer);
		Assert.False(rampant.GetComponent<Collider2D>().enabled);
		Host.RunSeconds(0.55f);
		Assert.True(rampant == null);

		// Gravity is zeroed so the hero stays where it is moved. After entering, leaving and
		// entering again the hero is still alive, and it must die within 15 more steps of staying.
		s.hero.GetComponent<Rigidbody2D>().gravityScale = 0f;
		MoveTo(s.hero, 8f, 0.5f, 40);
		MoveTo(s.hero, 3f, 0.5f, 2);
		MoveTo(s.hero, 8f, 0.5f, 40);
		Assert.False(s.gc.getCharaIsDead());
		Assert.True(RunUntil(() => s.gc.getCharaIsDead(), 15));
	}

	[Fact]
	public void SpidiRunsFromTheHeroAndTheHeroCarriesACreatureToThePrison()
	{
		SpidiScript spidi = null;
		Ramassage r = null;
		PrisonZone prison = null;
		GameObject cible = null;
		Level.Scene s = Load(sc =>
		{
			GameObject sp = Level.Obj("Spidi", null, -7f, -0.1f);
			Body(sp, RigidbodyType2D.Dynamic, 0f);
			O("Visuel", sp, -7f, -0.1f).AddComponent<Animator>();
			spidi = sp.AddComponent<SpidiScript>();
			spidi._speed = 3f;
			// Spidi reacts only to objects on the hero layer.
			spidi.whatIsVridnix = 1 << Level.HeroLayer;
			O("Launcher", null, 0f, 0f).AddComponent<TriggerLaunchSpidi>();

			// The carry target hangs under the hero's ninth child, found by index, so reordering
			// the hero's children breaks this setup.
			cible = O("Cible", sc.hero.transform.GetChild(8).gameObject, 0f, 0.8f, 0.5f, 0.5f);
			cible.GetComponent<Collider2D>().enabled = false;
			GameObject st = Level.Obj("Stagiaire", null, 5f, 3f);
			Body(st, RigidbodyType2D.Dynamic, 0f);
			Level.Box(st, 0.5f, 0.5f, true);
			O("S1", st, 5f, 3f);
			O("S2", st, 5f, 3f);
			O("S3", st, 5f, 3f);
			// Corps is the creature's second collider, passed in as _body; both colliders are
			// switched together during a carry.
			GameObject corps = O("Corps", st, 5f, 3f, 0.4f, 0.4f, false);
			O("Visuel", st, 5f, 3f).AddComponent<Animator>();
			st.AddComponent<StagiaireScript>();
			r = st.AddComponent<Ramassage>();
			r._cibleRamassage = cible;
			r._cibleBase = O("Base", null, 0f, 0f);
			r._body = corps;
			// The 0.3 s limit bounds the first carry, which the test outlasts by waiting 0.32 s.
			r._timeEscape = 0.3f;

			// The prison starts at 3 creatures with three inactive fissures; one delivery lowers
			// the count to 2 and shows fissure 1.
			prison = O("Prison", null, 12f, 3f, 1f, 1f).AddComponent<PrisonZone>();
			prison._nbStagiaires = 3;
			prison._fissures = new[] { O("F0", null, 0f, 0f), O("F1", null, 0f, 0f), O("F2", null, 0f, 0f) };
			foreach (GameObject f in prison._fissures) f.SetActive(false);
			prison._startCS = O("StartCS", null, 0f, 0f);
		});
		Rigidbody2D rb = spidi.GetComponent<Rigidbody2D>();
		Animator sa = spidi.GetComponentsInChildren<Animator>()[0];
		// Turning GoSpidi on starts the run. Two steps later Spidi moves right at its speed of 3,
		// then within 30 steps it reverses to -3 and flips its scale, never getting past x -6.4.
		SwitchController.TurnSwitch("GoSpidi", true);
		Host.Run(2);
		Assert.True(sa.GetBool("Depart"));
		Assert.Equal(3f, rb.velocity.x);
		Assert.True(RunUntil(() => rb.velocity.x == -3f, 30));
		Assert.Equal(-1f, spidi.transform.localScale.x);
		Assert.True(spidi.transform.position.x > -6.4f);

		GameObject st2 = r.gameObject;
		Animator ca = st2.GetComponentsInChildren<Animator>()[0];
		s.hero.GetComponent<Rigidbody2D>().gravityScale = 0f;
		// Touching the creature picks it up: it is parented to the carry target at local zero,
		// loses gravity and both colliders, and its animator shows Caught.
		MoveTo(s.hero, 5f, 2.5f, 2);
		Assert.True(s.chara.GetIsPicking());
		Assert.Same(cible.transform, st2.transform.parent);
		Assert.Equal(Vector3.zero, st2.transform.localPosition);
		Assert.Equal(0f, st2.GetComponent<Rigidbody2D>().gravityScale);
		Assert.False(st2.GetComponent<Collider2D>().enabled);
		Assert.False(r._body.GetComponent<Collider2D>().enabled);
		Assert.True(ca.GetBool("Caught"));
		// Past the escape time the carry ends: the creature moves under _cibleBase and gets its
		// gravity and colliders back.
		Host.RunSeconds(0.32f);
		Assert.False(s.chara.GetIsPicking());
		Assert.Same(r._cibleBase.transform, st2.transform.parent);
		Assert.Equal(1f, st2.GetComponent<Rigidbody2D>().gravityScale);
		Assert.True(st2.GetComponent<Collider2D>().enabled && r._body.GetComponent<Collider2D>().enabled);
		r._timeEscape = 0f;
		MoveTo(s.hero, 8f, 2.5f, 15);
		// Places the hero 0.45 to the left of wherever the escaped creature ended up, to pick it
		// up again.
		MoveTo(s.hero, st2.transform.position.x - 0.45f, st2.transform.position.y, 2);
		Assert.True(s.chara.GetIsPicking());
		Host.RunSeconds(0.25f);
		// Reaching the prison at 12, 3 drops the creature with its physics restored, and the
		// fissure appears only after a short delay of up to 0.22 s.
		MoveTo(s.hero, 12f, 3f, 2);
		Assert.False(s.chara.GetIsPicking());
		Assert.Equal(1f, st2.GetComponent<Rigidbody2D>().gravityScale);
		Assert.True(st2.GetComponent<Collider2D>().enabled && r._body.GetComponent<Collider2D>().enabled);
		Assert.False(ca.GetBool("Caught"));
		Assert.Equal(2, prison._nbStagiaires);
		Assert.False(prison._fissures[1].activeSelf);
		Host.RunSeconds(0.22f);
		Assert.True(prison._fissures[1].activeSelf);
		Assert.Same(r._cibleBase.transform, st2.transform.parent);
		// Once the hero leaves, the creature must fall below y 0 and come to rest.
		MoveTo(s.hero, 16f, 3f, 1);
		Assert.True(RunUntil(() => st2.transform.position.y < 0f && st2.GetComponent<Rigidbody2D>().velocity.y == 0f, 100));
	}

	[Fact]
	public void TheScreamPushesWindTargetsTheWayTheHeroFaces()
	{
		GameObject crate = null;
		Level.Scene s = Load(sc =>
		{
			// The hero starts at x -17, and Cri becomes its last child, which the assertion below
			// reads by child index.
			sc.hero.transform.position = new Vector3(-17f, 0.1f, 0f);
			GameObject cri = O("Cri", sc.hero, 0f, 0f, 2f, 2f);
			cri.AddComponent<CriScript>();
			crate = Level.Obj("Caisse", null, 30f, 6f);
			Body(crate, RigidbodyType2D.Kinematic);
			Level.Obj("Vent", crate, 30f, 6f, "WindTarget");
			Level.Box(crate.transform.GetChild(0).gameObject, 0.5f, 0.5f, true);
		});
		// Facing left puts the scream at local x 25, and a wind target moved into it is pushed 0.3
		// to the left in one step.
		s.chara.setSpeedDirection(-1);
		Host.Run(2);
		Assert.Equal(25f, s.hero.transform.GetChild(s.hero.transform.childCount - 1).localPosition.x);
		MoveTo(crate, 8f, 0.5f, 2);
		float x = crate.transform.position.x;
		Host.Step();
		Assert.Equal(-0.3f, crate.transform.position.x - x, 3);
	}

	[Fact]
	public void TheRunningHeroPaintsAStrokeThatIsErasedOffTheCanvasAndTheSwitchEndsPainting()
	{
		Material red = new Material();
		// The material is registered under this path so that the test can check the stroke uses
		// this exact instance.
		Host.RegisterResource("Materials/PaintRed", red);
		PaintController pc = null;
		GameObject cam = null;
		Level.Scene s = Load(sc =>
		{
			GameObject toile = O("toile", null, 100f, 0f);
			toile.AddComponent<SpriteRenderer>().size = new Vector3(4f, 4f, 1f);
			pc = toile.AddComponent<PaintController>();
			pc._numColor = 1;
			pc._zPos = 0.5f;
			cam = O("CameraPaint", null, 0f, 0f);
			cam.SetActive(false);
			O("Stop", null, 0f, 0f).AddComponent<TriggerStopPaint>().
				_cameraPaint = cam;
		});
		// Running creates a Trait object whose line gains 9 to 11 points in 20 steps, with x
		// increasing along the line.
		Host.Tap(KeyCode.RightArrow);
		Assert.True(RunUntil(() => GameObject.Find("Trait") != null, 10));
		GameObject trait = GameObject.Find("Trait");
		Host.Step();
		LineRenderer line = trait.GetComponent<LineRenderer>();
		Assert.Same(red, line.material);
		Host.Run(4);
		int n = line.positionCount;
		Host.Run(20);
		Assert.InRange(line.positionCount - n, 9, 11);
		Vector3 a = line.GetPosition(n), b = line.GetPosition(n + 1);
		Assert.True(b.x > a.x);
		// After SetDepart(false) the last point of the stroke still lies right of x 1.
		s.chara.SetDepart(false);
		Host.Run(6);
		Assert.True(line.GetPosition(line.positionCount - 1).x > 1f);

		// The stopPaint switch disables the controller, activates the paint camera and is reset to
		// false by the trigger. The stroke then stops growing and is destroyed between 1.9 and
		// 2.05 s later.
		SwitchController.TurnSwitch("stopPaint", true);
		Host.Step();
		Assert.False(pc.enabled);
		Assert.True(cam.activeSelf);
		Assert.False(SwitchController.interrupteurs["stopPaint"]);
		int m = line.positionCount;
		Host.RunSeconds(1.9f);
		Assert.Equal(m, line.positionCount);
		Assert.True(trait != null);
		Host.RunSeconds(0.15f);
		Assert.True(trait == null);
	}

	[Fact]
	public void SoundFilesFadeInFadeOutAndStopOnlyAfterATimedFade()
	{
		AudioSource src = null;
		SoundFile f = null;
		Host.Build(() =>
		{
			GameObject g = new GameObject("Musique");
			src = g.AddComponent<AudioSource>();
			// A 60-second mono clip at 44100 Hz, so playback does not run out during the test.
			src.clip = AudioClip.Create("m", 44100 * 60, 1, 44100, false);
			f = g.AddComponent<SoundFile>();
		});
		src.Play();
		Host.Step();
		// The volume is at 0 one step after Play.
		Assert.Equal(0f, src.volume);
		f.FadeIn(2f, 0.5f);
		Host.Step();
		float v = src.volume;
		Host.Step();
		// FadeIn(2, 0.5) raises the volume by 0.005 a step, so reaching 0.5 takes 100 steps; the
		// two steps above plus the 98 below leave at most 3 more.
		Assert.Equal(0.005f, src.volume - v, 4);
		Host.Run(98);
		Assert.True(RunUntil(() => src.volume == 0.5f, 3));
		// A timed fade-out takes the volume to 0 and stops playback on the following step.
		f.FadeOut(1f);
		Assert.True(RunUntil(() => src.volume == 0f, 60));
		Host.Step();
		Assert.False(src.isPlaying);

		src.Play();
		src.volume = 0.5f;
		// A zero-length fade-out zeroes the volume but leaves the source playing.
		f.FadeOut(0f);
		Host.Run(2);
		Assert.Equal(0f, src.volume);
		Assert.True(src.isPlaying);
	}

	/// <summary>
	/// Polls up to 500 times, sleeping 10 ms and stepping between polls, which gives coroutines
	/// waiting on network replies about 5 seconds; it fails if the condition is still false after
	/// that.
	/// </summary>
	static void Wait(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			Thread.Sleep(10);
			Host.Step();
		}
		Assert.True(done());
	}

	[Fact]
	public void TheLeaderboardPostsScoresReadsTheRankAndReportsAnUnreachableServer()
	{
		HSController hs = null;
		LeaderboardController lb = null;
		GameObject error = null;
		Host.Build(() =>
		{
			GameObject g = new GameObject("Leaderboard");
			hs = g.AddComponent<HSController>();
			lb = g.AddComponent<LeaderboardController>();
			error = new GameObject("Erreur");
			error.SetActive(false);
			lb._connectionError = error;
		});
		Host.Step();
		// The client URLs point at a local ScoresServer, and disposing the server at the end of
		// the block makes later requests fail.
		using (ScoresServer server = new ScoresServer())
		{
			server.Start();
			hs.addScoreURL = server.AddScoreURL;
			hs.highscoreURL = server.HighscoreURL;
			hs.surroundingRankURL = server.SurroundingRankURL;
			hs.grabRankURL = server.GrabRankURL;
			// Md5Sum must return lowercase hex; the expected value is the standard MD5 of abc.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", hs.Md5Sum("abc"));
			hs.StartCoroutine(hs.PostScores(1, "p1", "Bob", 10f, "12"));
			Wait(() => hs.endEnvoi);
			Assert.False(hs.connectionPb);
			// The first request's query names the table scores_lvl1 for level 1 and carries the
			// player id, name, score, time and a hash.
			Assert.Equal("/php/addscore.php?table=scores_lvl1&id_player=p1&name=Bob&score=10&time=12&hash=22a1f6bf0befad602a44cff6535398fa", server.Requests()[0]);
			// endEnvoi stays true after a post, so it is cleared before each post that Wait
			// watches.
			hs.endEnvoi = false;
			hs.StartCoroutine(hs.PostScores(2, "p1", "Bob", 7f, "30"));
			Wait(() => hs.endEnvoi);
			hs.StartCoroutine(hs.GetMyScore(2, "p1", true));
			// GetMyScore for level 2 stores a tab-separated line in lb.myResult[2]: 1, then the
			// name, score and time.
			Wait(() => lb.myResult[2] != null);
			Assert.Equal("1\tBob\t7\t30", lb.myResult[2]);
			Assert.False(error.activeSelf);
			server.Stop();
		}
		// With the server gone, a post sets connectionPb, and a high-score fetch shows the
		// connection error object.
		hs.endEnvoi = false;
		hs.StartCoroutine(hs.PostScores(1, "p1", "Bob", 10f, "12"));
		Wait(() => hs.endEnvoi);
		Assert.True(hs.connectionPb);
		hs.StartCoroutine(hs.GetHighScores(1, true));
		Wait(() => error.activeSelf);
	}

	[Fact]
	public void TheCaptureToolWritesOneScreenshotAndDownArrowTogglesTheVideo()
	{
		// Deleting the file first keeps a screenshot from an earlier run from passing the
		// existence check.
		string file = Application.dataPath + "/SavedScreen.png";
		File.Delete(file);
		MovieTexture movie = new MovieTexture();
		StringWriter log = new StringWriter();
		TextWriter old = Console.Out;
		// Console output is captured during the first step so the log can be searched for the
		// camera's field of view, 42.
		Console.SetOut(log);
		try
		{
			Host.Build(() =>
			{
				GameObject cam = new GameObject("Main Camera");
				cam.tag = "MainCamera";
				cam.AddComponent<Camera>().fieldOfView = 42f;
				cam.AddComponent<CaptureScript>();
				GameObject screen = new GameObject("Ecran");
				screen.AddComponent<SpriteRenderer>().material.mainTexture = movie;
				screen.AddComponent<TestVideo>();
			});
			Host.Step();
		}
		finally { Console.SetOut(old); }
		Assert.Contains("42", log.ToString());
		Assert.True(File.Exists(file));
		byte[] png = File.ReadAllBytes(file);
		// 0x89 is the first byte of the PNG signature.
		Assert.Equal(0x89, png[0]);
		File.Delete(file);
		// No new file appears in three more steps, so only one screenshot is written.
		Host.Run(3);
		Assert.False(File.Exists(file));

		// Each Down Arrow tap toggles the movie texture on the screen.
		Host.Tap(KeyCode.DownArrow);
		Host.Step();
		Assert.True(movie.isPlaying);
		Host.Tap(KeyCode.DownArrow);
		Host.Step();
		Assert.False(movie.isPlaying);
	}
}
