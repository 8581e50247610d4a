/*
 * Exercises camera behaviour in scenes built through the Kit, Level and Host helpers: transition
 * fades with a vortex swirl and cutscene handoff, trigger zones that zoom, shake and retarget a
 * scripted scroll, a moving background and inverted-follow decor, the split-screen controller, and
 * the dizzy filter. Each test builds its objects inside Host.Build or Level.Load's extra callback.
 * It then advances frames with Host.Step, Host.Run or Host.RunSeconds before asserting. The
 * constructor clears the static BackgroundMoving.MoveOK so a value left by one test does not reach
 * the next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests : Kit
{
	public CameraTests() { BackgroundMoving.MoveOK = false; }

	/// <summary>
	/// Places a named zone at x = px, y = 0 under the scene's level object with a 1 by 2 box;
	/// callers attach a trigger and walk the hero to px.
	/// </summary>
	static GameObject Zone(string name, Level.Scene x, float px)
	{
		GameObject z = Level.Obj(name, x.level, px, 0);
		Level.Box(z, 1, 2, true);
		return z;
	}

	/// <summary>
	/// Runs two frames after loading, then turns off the camera's active scroll, so camera movement
	/// seen by the tests comes only from the triggers.
	/// </summary>
	static Level.Scene Load(Action<Level.Scene> extra)
	{
		Level.Scene s = Level.Load("level1_2", extra: extra);
		Host.Run(2);
		s.camera.GetComponent<SmoothCamera2D>().activeScroll = false;
		return s;
	}

	[Fact]
	public void FadeInClearsBlackFadeOutSwirlsToWhiteAndTheEndHandsOnTheCutscene()
	{
		TransitionCamera tc = null;
		Vortex vortex = null;
		GameObject mark = null;
		Host.Build(() =>
		{
			GameObject cam = Level.MainCamera();
			tc = cam.GetComponent<TransitionCamera>();
			vortex = cam.AddComponent<Vortex>();
			mark = Level.Obj("Mark");
			// The manager holds two activate-object steps, the first with no target and the second
			// aimed at mark, so the handoff can be seen when mark goes inactive.
			Level.Obj("Manager_2").AddComponent<CinematicManager>()._actions.AddRange(new ActionCinematic[] {
				new ActionActivateObject.ActionActivateObjectData(), new ActionActivateObject.ActionActivateObjectData { _cible = mark } });
			GameObject steps = Level.Obj("cinematicScripts");
			steps.AddComponent<ActionActivateObject>();
			Bibliotheque b = steps.AddComponent<Bibliotheque>();
			b._keys = new[] { "cinematicScripts" };
			b._objets = new[] { steps };
		});
		Host.Step();

		// Black fade over 1 second: alpha starts at 1, is 0.5 after 25 frames and 0 after 50, so
		// each frame here advances the fade by 0.02 s.
		tc.TransitionFadeIn(1, true, 0);
		Assert.Equal(1f, tc._myCGBlack.alpha);
		Host.Run(25);
		Assert.Equal(0.5f, tc._myCGBlack.alpha, 4);
		Host.Run(25);
		Assert.Equal(0f, tc._myCGBlack.alpha, 4);

		// White fade with the swirl: the vortex angle is sampled after each of 27 frames, with
		// index 0 unused. The first frame gives 2, and the gap between frames grows by about 0.001
		// at first and about 0.002 near the end, so the swirl speeds up.
		tc.TransitionFadeIn(1, false, 1, true);
		Assert.Equal(0f, tc._myCGWhite.alpha);
		float[] a = new float[28];
		for (int i = 1; i < a.Length; i++) { Host.Step(); a[i] = vortex.angle; }
		Assert.Equal(2f, a[1], 4);
		Assert.Equal(2.001f, a[2] - a[1], 4);
		Assert.Equal(0.001f, a[3] - a[2] - (a[2] - a[1]), 4);
		Assert.Equal(0.002f, a[27] - a[26] - (a[26] - a[25]), 4);
		// The 27 sampled frames plus 24 more make 51 frames, past the 1 second fade, so the white
		// layer is fully opaque.
		Host.Run(24);
		Assert.Equal(1f, tc._myCGWhite.alpha);

		// A 0.1 s fade whose final argument 2 matches Manager_2: after 3 frames mark is still
		// active and the swirl still turned, and by frame 6 the manager's second step has hidden
		// mark.
		tc.TransitionFadeIn(0.1f, true, 0, true, true, 0, 2);
		Host.Run(3);
		Assert.True(mark.activeSelf);
		Assert.True(vortex.angle > 0f);
		Host.Run(3);
		Assert.False(mark.activeSelf);
		// The swirl then unwinds to exactly 0 within 100 frames.
		Assert.True(RunUntil(() => vortex.angle == 0f, 100));

		// A new swirl starts again from 2, so the unwind left no angle behind.
		tc.TransitionFadeIn(1, false, 1, true);
		Host.Step();
		Assert.Equal(2f, vortex.angle, 4);
	}

	[Fact]
	public void ZonesZoomShakeOnceAndRetargetTheScriptedScroll()
	{
		ScrollingCut cut = null;
		GameObject shake = null;
		Level.Scene s = Load(x =>
		{
			TriggerZoom zoom = Zone("Zoom", x, 4).AddComponent<TriggerZoom>();
			zoom.distance = 2; zoom.duration = 0.5f; zoom.zoom = true;
			shake = Zone("Secousse", x, 8);
			TriggerShakeScript sh = shake.AddComponent<TriggerShakeScript>();
			sh._oneshot = true; sh._decay = 0.01f; sh._intensity = 0.5f;
			Zone("Scroll", x, 12).AddComponent<TriggerScrollCut>()._numCible = 1;
			TriggerScrollCut late = Zone("Scroll2", x, 16).AddComponent<TriggerScrollCut>();
			late._numCible = 2;
			cut = Level.Obj("ScrollingCut").AddComponent<ScrollingCut>();
		});
		Camera cam = Camera.main;
		// Waiting past the zoom's 0.5 s duration brings the orthographic size from its default of
		// 5 down by distance 2, to 3.
		MoveTo(s.hero, 4, -0.1f);
		Host.RunSeconds(0.6f);
		Assert.Equal(3f, cam.orthographicSize, 4);

		// The shake moves the camera in the same step, and the one-shot trigger removes its own
		// TriggerShakeScript.
		Vector3 rest = cam.transform.position;
		MoveTo(s.hero, 8, -0.1f);
		Assert.NotEqual(rest, cam.transform.position);
		Assert.Null(shake.GetComponent<TriggerShakeScript>());
		Host.RunSeconds(1.2f);
		// The first scroll zone sets the ScrollingCut state to its _numCible of 1.
		MoveTo(s.hero, 12, -0.1f);
		Assert.Equal(1, cut.GetState());
		// The second zone waits for state 0, which is over.
		MoveTo(s.hero, 16, -0.1f);
		Assert.Equal(1, cut.GetState());
		// Re-entering the shake zone no longer shakes: x is back at rest and the zoom is kept.
		MoveTo(s.hero, 8, -0.1f);
		Assert.Equal(rest.x, cam.transform.position.x, 3);
		Assert.Equal(3f, cam.orthographicSize, 4);
	}

	[Fact]
	public void ZoomIgnoresAPlayerTaggedSolidBody()
	{
		Level.Scene s = Load(x =>
		{
			TriggerZoom zoom = Zone("Zoom", x, 4).AddComponent<TriggerZoom>();
			zoom.distance = 2; zoom.duration = 0.1f; zoom.zoom = true;
		});
		// A Player-tagged body with its own box and a zero-gravity rigidbody enters the zoom zone,
		// yet the size stays at 5, so the tag alone does not start the zoom.
		GameObject crate = Level.Obj("Caisse", null, 4, 3, "Player");
		crate.AddComponent<Rigidbody2D>().gravityScale = 0;
		Level.Box(crate, 0.5f, 0.5f);
		MoveTo(crate, 4, 0);
		Host.RunSeconds(0.2f);
		Assert.Equal(5f, Camera.main.orthographicSize);
	}

	[Fact]
	public void HeroStopsTheCameraAndStartsTheBackgroundDecorFollowsItsTarget()
	{
		GameObject fond = null, decor = null;
		Level.Scene s = Load(x =>
		{
			Zone("Fond", x, 4).AddComponent<TriggerMoveBackground>();
			fond = Level.Obj("Background", null, 0, 5);
			fond.AddComponent<BackgroundMoving>();
			GameObject target = Level.Obj("Cible", null, 10, 7);
			decor = Level.Obj("Decor", null, 0, 0);
			decor.transform.position = new Vector3(0, 0, 3);
			FollowInvert f = decor.AddComponent<FollowInvert>();
			f._target = target; f._newX = 2; f._newY = 1;
		});
		// Right after loading, the decor already sits at the target's x plus _newX (10 + 2 = 12),
		// y 1, with its z of 3 kept.
		Assert.Equal(new Vector3(12, 1, 3), decor.transform.position);
		// While MoveOK is false, 20 frames leave the background at x 0.
		Host.Run(20);
		Assert.Equal(0f, fond.transform.position.x);
		// Entering the zone stops the smooth camera's scroll and sets the static MoveOK.
		MoveTo(s.hero, 4, -0.1f);
		Assert.False(Camera.main.GetComponent<SmoothCamera2D>().activeScroll);
		Assert.True(BackgroundMoving.MoveOK);
		float x0 = fond.transform.position.x;
		Host.RunSeconds(1f);
		// One second of movement shifts the background left by 0.1.
		Assert.Equal(x0 - 0.1f, fond.transform.position.x, 3);
		// Just short of -15, one more step carries the background past that point and it is put
		// back at x 0 with y 5 kept.
		fond.transform.position = new Vector3(-14.999f, 5, 0);
		Host.Step();
		Assert.Equal(new Vector3(0, 5, 0), fond.transform.position);
		// MoveOK is static, so it is cleared before later tests run.
		BackgroundMoving.MoveOK = false;
	}

	/// <summary>
	/// Builds a split-screen controller with a second camera, a hidden divider image and a
	/// TriggerDoubleCam, and runs 5 frames so everything is set up before the switch is used.
	/// </summary>
	static DoubleCameraScript SplitScene()
	{
		DoubleCameraScript d = null;
		Host.Build(() =>
		{
			d = Level.Obj("DoubleCameraController").AddComponent<DoubleCameraScript>();
			d._camera = Level.Obj("Camera2").AddComponent<Camera>();
			d._trait = Level.Obj("Trait").AddComponent<Image>();
			d._trait.enabled = false;
			Level.Obj("Declencheur").AddComponent<TriggerDoubleCam>();
		});
		Host.Run(5);
		return d;
	}

	[Fact]
	public void SwitchSplitsTheScreenAndJoinsItBack()
	{
		DoubleCameraScript d = SplitScene();
		Assert.Equal(1f, d._camera.rect.width);
		// Turning doubleCam on narrows the second camera a little each frame (width 0.98 after 3
		// frames). The divider shows only once the split is complete, at width 0.5 and height
		// 1.07.
		SwitchController.TurnSwitch("doubleCam", true);
		Host.Run(3);
		Assert.Equal(0.98f, d._camera.rect.width, 4);
		Assert.False(d._trait.enabled);
		Assert.True(RunUntil(() => d._trait.enabled, 30));
		Assert.Equal(new Rect(0, 0, 0.5f, 1.07f), d._camera.rect);
		// Turning it off hides the divider at once and widens the camera back to 1 while the
		// height stays 1.07.
		SwitchController.TurnSwitch("doubleCam", false);
		Host.Step();
		Assert.False(d._trait.enabled);
		Assert.True(RunUntil(() => d._camera.rect.width == 1f, 30));
		Assert.Equal(1.07f, d._camera.rect.height);
	}

	[Fact]
	public void KeysSplitAndJoinAndAHeldSwitchActsOnlyOnItsEdge()
	{
		DoubleCameraScript d = SplitScene();
		// The up key splits like the switch. The switch is then turned on and held, and the down
		// key still joins the view, so a held switch acts only when it changes and not on every
		// frame.
		Host.Tap(KeyCode.UpArrow);
		Assert.True(RunUntil(() => d._trait.enabled, 30));
		Assert.Equal(0.5f, d._camera.rect.width);
		SwitchController.TurnSwitch("doubleCam", true);
		Host.Run(3);
		Host.Tap(KeyCode.DownArrow);
		Host.Run(40);
		Assert.Equal(1f, d._camera.rect.width);
		Assert.False(d._trait.enabled);
	}

	[Fact]
	public void DizzyFilterRampsItsEffectsInAndOutUntilStopped()
	{
		Camera cam = null;
		Host.Build(() =>
		{
			cam = Level.Obj("Cam").AddComponent<Camera>();
			cam.gameObject.AddComponent<Fisheye>().enabled = false;
			cam.gameObject.AddComponent<MotionBlur>().enabled = false;
			cam.gameObject.AddComponent<BlurOptimized>().enabled = false;
			cam.gameObject.AddComponent<Vortex>();
			// Two Vortex components: the test treats the second, disabled one as the filter's
			// swirl, and the first must also be off at the end.
			cam.gameObject.AddComponent<Vortex>().enabled = false;
			cam.gameObject.AddComponent<BloomOptimized>();
			cam.gameObject.AddComponent<FilterController>();
		});
		Host.Step();
		Fisheye fish = cam.GetComponent<Fisheye>();
		MotionBlur motion = cam.GetComponent<MotionBlur>();
		BlurOptimized blur = cam.GetComponent<BlurOptimized>();
		Vortex swirl = cam.GetComponents<Vortex>()[1];
		// For the first 5.9 s after activation no effect is on.
		cam.GetComponent<FilterController>().ActivateFilter(true);
		Host.RunSeconds(5.9f);
		Assert.False(fish.enabled || motion.enabled || blur.enabled || swirl.enabled);

		bool motionOn = false, blurOn = false, swirled = false;
		// seen passes its condition through unchanged and, on every polled frame, records whether
		// motion blur, blur and a turning swirl have ever been on.
		Func<bool, bool> seen = c => { motionOn |= motion.enabled; blurOn |= blur.enabled; swirled |= swirl.enabled && swirl.angle != 0; return c; };
		// The fisheye comes on and ramps strengthX from under 0.1 up to at least 1, then back to 0
		// or below before turning off. Motion blur, blur and a nonzero swirl must each show up
		// within the next 800 frames.
		Assert.True(RunUntil(() => seen(fish.enabled), 400));
		float start = fish.strengthX;
		Assert.True(RunUntil(() => seen(fish.strengthX >= 1f), 150));
		Assert.True(start < 0.1f);
		Assert.True(RunUntil(() => seen(!fish.enabled), 600));
		Assert.True(fish.strengthX <= 0f);
		Assert.True(RunUntil(() => seen(motionOn && blurOn && swirled), 800));

		// After deactivation and 15 s, every effect, including the first vortex and the bloom, is
		// off.
		cam.GetComponent<FilterController>().ActivateFilter(false);
		Host.RunSeconds(15f);
		foreach (Behaviour b in new Behaviour[] { fish, motion, blur, swirl, cam.GetComponents<Vortex>()[0], cam.GetComponent<BloomOptimized>() })
			Assert.False(b.enabled);
	}
}
