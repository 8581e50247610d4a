/*
 * Checks the cinematic steps a CinematicManager runs in order: staging, music and volume, moving
 * and jumping characters, switch-driven scripts, animation events and how the chain goes on or
 * stops. Load puts every step handler component on the scene's cinematic object before anything is
 * launched. Manager builds a Manager_ object holding a list of steps. A step with _suite set hands
 * on to the next after its pause or fade, and one without _suite stops the chain. Hide builds a
 * marker step: when the chain reaches it, the mark object goes inactive, which is how the tests
 * tell how far a chain has got.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CutsceneTests : Kit
{
	/// <summary>
	/// Adds all step handlers, then the caller's extra objects, and runs two frames so the scene's
	/// start-up has run.
	/// </summary>
	static Level.Scene Load(Action<Level.Scene> extra = null)
	{
		Level.Scene s = Level.Load("level1_2", extra: x =>
		{
			GameObject c = x.cinematic;
			c.AddComponent<ActionActivateObject>(); c.AddComponent<ActionBarreCS>(); c.AddComponent<ActionChangeTag>();
			c.AddComponent<ActionChangeTransform>(); c.AddComponent<ActionChangeGravity>(); c.AddComponent<ActionChangeExpression>();
			c.AddComponent<ActionChangeMusic>(); c.AddComponent<ActionChangeVolume>(); c.AddComponent<MoveCharacter>(); c.AddComponent<JumpCharacter>();
			if (extra != null) extra(x);
		});
		Host.Run(2);
		return s;
	}

	/// <summary>
	/// The number only goes into the object's name; steps that hand on carry the same number in
	/// _numCutscene.
	/// </summary>
	static GameObject Manager(int n, params ActionCinematic[] steps)
	{
		GameObject m = new GameObject("Manager_" + n);
		m.AddComponent<CinematicManager>()._actions.AddRange(steps);
		return m;
	}

	// A step that hides go (null: does nothing), without handing on.
	static ActionCinematic Hide(GameObject go) { return new ActionActivateObject.ActionActivateObjectData { _cible = go }; }

	/// <summary>
	/// A named object at (x, y) with a zero-gravity rigidbody, so its velocity stays as the steps
	/// set it.
	/// </summary>
	static GameObject Body(string name, float x, float y, string tag = null)
	{
		GameObject go = Level.Obj(name, null, x, y, tag);
		go.AddComponent<Rigidbody2D>().gravityScale = 0f;
		return go;
	}

	/// <summary>
	/// GetComponentsInChildren lists go and its descendants depth-first, so this is the last
	/// descendant; the tests read the expression Animator from it.
	/// </summary>
	static Transform Last(GameObject go) { return go.GetComponentsInChildren<Transform>().Last(); }

	[Fact]
	public void StagingStepsShowHideRetagTransformGravityBarsAndExpression()
	{
		Level.Scene s = Load(x =>
		{
			GameObject bars = Level.Obj("Barres", x.cinematic);
			BarreCSScript b = bars.AddComponent<BarreCSScript>();
			b._barreHaut = Level.Obj("Haut", bars, 0, 6).transform;
			b._barreBas = Level.Obj("Bas", bars, 0, -6).transform;
		});
		GameObject box = Body("Box", 5, 3), mark = Level.Obj("Mark"), t = Level.Obj("Cible");
		// The gravity step finds Box by name and has a 0.5 s pause. Gravity changes on the first
		// frame, mark is still active at 0.4 s and hidden by 0.6 s, so the next step waits out the
		// pause.
		Manager(3, new ActionChangeGravity.ChangeGravityData { _nameCible = "Box", _gravity = -1, _suite = true, _pause = 0.5f, _numCutscene = 3 }, Hide(mark));
		Host.Step();
		Assert.Equal(-1f, box.GetComponent<Rigidbody2D>().gravityScale);
		Host.RunSeconds(0.4f);
		Assert.True(mark.activeSelf);
		Host.RunSeconds(0.2f);
		Assert.False(mark.activeSelf);

		// _typeTransform 2 sets the scale. Type 1 adds a rotation, so launching the same 90 degree
		// step twice gives 180.
		new ActionChangeTransform.ActionChangeTransformData { _cible = t, _typeTransform = 2, _newTransform = new Vector3(2, 2, 1) }.Launch();
		ActionCinematic turn = new ActionChangeTransform.ActionChangeTransformData { _cible = t, _typeTransform = 1, _newTransform = new Vector3(0, 0, 90) };
		turn.Launch(); turn.Launch();
		Assert.Equal(new Vector3(2, 2, 1), t.transform.localScale);
		Assert.Equal(180f, t.transform.eulerAngles.z, 3);
		new ActionChangeTag.ActionChangeTagData { _cible = t, _newTag = "Player" }.Launch();
		Assert.Equal("Player", t.tag);
		new ActionActivateObject.ActionActivateObjectData { _cible = t, _activate = false }.Launch();
		Assert.False(t.activeSelf);
		new ActionBarreCS.ActionBarreCSData { _apparition = true }.Launch();
		Assert.True(BarreCSScript.instance._visible);

		// The hero's first descendant holds the mouth Animator. A nonzero expression also sets
		// IsDialog on the mouth, and expression 0 clears it.
		Animator mouth = s.hero.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>();
		new ActionChangeExpression.ActionChangeExpressionData { _cible = s.hero, _numExp = 3 }.Launch();
		Assert.Equal(3, Last(s.hero).GetComponent<Animator>().GetInteger("Expression"));
		Assert.True(mouth.GetBool("IsDialog"));
		new ActionChangeExpression.ActionChangeExpressionData { _cible = s.hero, _numExp = 0 }.Launch();
		Assert.False(mouth.GetBool("IsDialog"));
	}

	[Fact]
	public void MusicStepSwapsTheMusicAndHandsOnAfterTheFadeVolumeStepScalesVolumes()
	{
		Load();
		SoundScript sound = SoundScript.instance;
		sound.LaunchMusic("Home_radio", 0);
		Host.Run(2);
		GameObject mark = Level.Obj("Mark");
		// With a 2 s fade, Level starts at once and becomes the recorded music while Home_radio
		// keeps playing. The chain hands on only after the fade: mark is still active at 1.9 s and
		// hidden by 2.2 s, when Home_radio has stopped.
		Manager(1, new ActionChangeMusic.ChangeMusicData { _oldMusic = "Home_radio", _newMusic = "Level", _fadeTime = 2, _suite = true, _numCutscene = 1 }, Hide(mark));
		Host.Step();
		Assert.True(sound.GetIsPlaying("Level"));
		Assert.Equal("Level", SoundControl.control.nameMusicPlaying);
		Host.RunSeconds(1.9f);
		Assert.True(mark.activeSelf);
		Assert.True(sound.GetIsPlaying("Home_radio"));
		Host.RunSeconds(0.3f);
		Assert.False(mark.activeSelf);
		Assert.False(sound.GetIsPlaying("Home_radio"));

		// Empty names clear the recorded music name.
		new ActionChangeMusic.ChangeMusicData { _oldMusic = "", _newMusic = "" }.Launch();
		Assert.Equal("", SoundControl.control.nameMusicPlaying);

		// The radio variant starts the new music where the old one is.
		sound.tabMusics["Level"].GetComponent<AudioSource>().time = 7f;
		new ActionChangeMusic.ChangeMusicData { _oldMusic = "Level", _newMusic = "Home_radio", _filterRadio = true, _fadeTime = 1 }.Launch();
		Assert.Equal(7f, sound.tabMusics["Home_radio"].GetComponent<AudioSource>().time);
		Assert.True(sound.GetIsPlaying("Home_radio"));
		Host.Run(5);

		// The music volume step scales by the player's music volume, 0.8 × 0.5 = 0.4, and three
		// frames later the Home_radio source reads 0.2.
		SoundControl.control.volumeMusic = 0.8f;
		new ActionChangeVolume.ChangeVolumeData { _isMusic = true, _newVolume = 0.5f }.Launch();
		Assert.Equal(0.4f, SoundControl.control.getVolumeCinematicMusic(), 4);
		Host.Run(3);
		Assert.Equal(0.2f, sound.tabMusics["Home_radio"].GetComponent<AudioSource>().volume, 4);
		new ActionChangeVolume.ChangeVolumeData { _isMusic = false, _newVolume = 0.5f }.Launch();
		Assert.Equal(0.5f, SoundControl.control.getVolumeCinematicFX());
	}

	[Fact]
	public void MoveAndJumpStepsRunStopAndLiftCharacters()
	{
		GameObject venn = null, npc = null, robot = null;
		Level.Scene s = Load(x =>
		{
			venn = Body("Venn", 3, 4);
			npc = Body("Pnj", 6, 4, "NPC");
			robot = Body("Robot", 9, 4, "Rouxbot");
			GameObject rv = Level.Obj("Visuel", robot, 9, 4);
			rv.AddComponent<Animator>(); rv.AddComponent<SpriteRenderer>();
			RouxbotScript r = robot.AddComponent<RouxbotScript>();
			r.sens = 1; r.maxSpeed = 0; r.groundCheck = robot.transform;
		});
		Rigidbody2D heroBody = s.hero.GetComponent<Rigidbody2D>();
		Animator anim = s.chara.anim;
		// Speed 5.3 to the left starts the hero's run animation, flips its x scale, sets
		// speedDirection to -1 and maxSpeed to 5.3. One physics step then gives a velocity of
		// -5.3.
		new MoveCharacter.MoveCharacterData { _cible = s.hero, _speed = 5.3f, _sens = -1 }.Launch();
		Assert.True(anim.GetBool("Depart"));
		Assert.Equal(1f, anim.GetFloat("Speed"));
		Assert.Equal(-1f, s.hero.transform.localScale.x);
		Assert.Equal(-1, s.chara.speedDirection);
		Assert.Equal(5.3f, s.chara.maxSpeed);
		Host.Step();
		Assert.Equal(-5.3f, heroBody.velocity.x, 3);
		// Speed 0 stops the animation at once, and the body's velocity reaches 0 within 0.3 s.
		new MoveCharacter.MoveCharacterData { _cible = s.hero, _speed = 0, _sens = -1 }.Launch();
		Assert.False(anim.GetBool("Depart"));
		Assert.Equal(0f, anim.GetFloat("Speed"));
		Host.RunSeconds(0.3f);
		Assert.Equal(0f, heroBody.velocity.x);

		// Venn, found by name and holding only a rigidbody, gets its velocity set directly: 3 to
		// the left gives (-3, 0).
		new MoveCharacter.MoveCharacterData { _nameCible = "Venn", _speed = 3, _sens = -1 }.Launch();
		Assert.Equal(new Vector2(-3, 0), venn.GetComponent<Rigidbody2D>().velocity);
		RouxbotScript rouxbot = robot.GetComponent<RouxbotScript>();
		// On a Rouxbot the step also clears the immobile flag and sets its direction, speed and
		// Depart.
		rouxbot.setImmobile(true);
		new MoveCharacter.MoveCharacterData { _cible = robot, _speed = 3, _sens = -1 }.Launch();
		Assert.Equal(-1, rouxbot.sens);
		Assert.Equal(3f, rouxbot.maxSpeed);
		Assert.False(rouxbot.getImmobile());
		Assert.True(rouxbot.anim.GetBool("Depart"));

		// Force 300 gives the NPC an upward velocity of 6 after one step; the hero's jump also
		// plays the jump sound.
		new JumpCharacter.JumpCharacterData { _cible = npc, _jumpForce = 300 }.Launch();
		new JumpCharacter.JumpCharacterData { _cible = s.hero, _jumpForce = 300 }.Launch();
		Assert.True(Playing("jump"));
		Host.Step();
		Assert.Equal(6f, npc.GetComponent<Rigidbody2D>().velocity.y, 3);
		Assert.True(heroBody.velocity.y > 5f);
	}

	/// <summary>
	/// Builds a Hoop-tagged TPJ at (-4, 5) with two body children and a Visuel child carrying
	/// Animator and SpriteRenderer, facing left with speed 0.
	/// </summary>
	static HoopScript Tpj()
	{
		GameObject tpj = Body("TPJ", -4, 5, "Hoop");
		Level.Obj("Corps1", tpj, -4, 5);
		Level.Obj("Corps2", tpj, -4, 5);
		GameObject v = Level.Obj("Visuel", tpj, -4, 5);
		v.AddComponent<Animator>(); v.AddComponent<SpriteRenderer>();
		HoopScript h = tpj.AddComponent<HoopScript>();
		h.sens = -1; h.maxSpeed = 0; h.groundCheck = tpj.transform;
		return h;
	}

	/// <summary>
	/// Adds the three switch-driven scripts, with ChangingTag aimed at the exit, and tags the hero
	/// NPC so the retag is visible. The TPJ is handed back through out.
	/// </summary>
	static Level.Scene SwitchScene(out HoopScript tpj)
	{
		HoopScript h = null;
		Level.Scene s = Load(x =>
		{
			x.cinematic.AddComponent<ChangingTag>()._cible = x.exit;
			x.cinematic.AddComponent<TriggerSetDepartVridnix>();
			x.cinematic.AddComponent<TriggerActiveRunTPJ>();
			x.hero.tag = "NPC";
			h = Tpj();
		});
		tpj = h;
		return s;
	}

	[Fact]
	public void SwitchesRetagHeroAndExitSetTheRunFlagOnceAndMakeTpjRun()
	{
		HoopScript tpj;
		Level.Scene s = SwitchScene(out tpj);
		// The exit is untagged first so its retag to Zone_Exit can be seen; both changeTag
		// switches are reset to false once used.
		s.exit.tag = "Untagged";
		SwitchController.TurnSwitch("changeTag", true);
		SwitchController.TurnSwitch("changeTag2", true);
		Host.Step();
		Assert.Equal("Player", s.hero.tag);
		Assert.Equal("Zone_Exit", s.exit.tag);
		Assert.False(SwitchController.interrupteurs["changeTag"]);
		Assert.False(SwitchController.interrupteurs["changeTag2"]);

		// setDepart sets depart when turned on and clears it when turned off, but a second on
		// leaves it false, so the flag is set only once.
		SwitchController.TurnSwitch("setDepart", true);
		Host.Step();
		Assert.True(s.chara.depart);
		SwitchController.TurnSwitch("setDepart", false);
		Host.Step();
		Assert.False(s.chara.depart);
		SwitchController.TurnSwitch("setDepart", true);
		Host.Step();
		Assert.False(s.chara.depart);

		// runTPJ makes the TPJ run like the hero, at speed 5.3 facing right, and resets the
		// switch.
		SwitchController.TurnSwitch("runTPJ", true);
		Host.Step();
		Assert.True(tpj._moveLikevridniX);
		Assert.Equal(5.3f, tpj.maxSpeed);
		Assert.Equal(1, tpj.sens);
		Assert.False(SwitchController.interrupteurs["runTPJ"]);
	}

	[Fact]
	public void StaleSwitchesFromAnEarlierSceneAreDroppedAtStart()
	{
		// Switches left on before the scene loads are all cleared at start, so none of the scripts
		// act.
		foreach (string key in new[] { "changeTag", "setDepart", "runTPJ" })
			SwitchController.TurnSwitch(key, true);
		HoopScript tpj;
		Level.Scene s = SwitchScene(out tpj);
		Host.Run(3);
		Assert.Empty(SwitchController.interrupteurs);
		Assert.Equal("NPC", s.hero.tag);
		Assert.False(s.chara.depart);
		Assert.False(tpj._moveLikevridniX);
	}

	[Fact]
	public void AnimationEventsDriveSoundMouthExpressionEyeAndTheCutscene()
	{
		// The hero's second descendant gets a SpriteRenderer so HideOeil has something to hide.
		Level.Scene s = Load(x => x.hero.GetComponentsInChildren<Transform>()[2].gameObject.AddComponent<SpriteRenderer>());
		Transform[] T = s.hero.GetComponentsInChildren<Transform>();
		GameObject mark = Level.Obj("Mark");
		// The first step has no target and does not hand on, so the chain waits there until
		// NextAction(2) moves it on and hides mark.
		Manager(2, Hide(null), Hide(mark));
		Host.Step();
		VisuelPersoFunctions v = Last(s.hero).gameObject.AddComponent<VisuelPersoFunctions>();
		v.playSound("jump");
		Assert.True(Playing("jump"));
		v.SetExpression(3);
		Assert.Equal(3, Last(s.hero).GetComponent<Animator>().GetInteger("Expression"));
		v.setBouche(1);
		Assert.True(T[1].GetComponent<Animator>().GetBool("IsDialog"));
		v.HideOeil(0);
		Assert.False(T[2].GetComponent<SpriteRenderer>().enabled);
		Host.Run(5);
		Assert.True(mark.activeSelf);
		v.NextAction(2);
		Host.Step();
		Assert.False(mark.activeSelf);

		GameObject npc = Level.Obj("Pnj", null, 0, 5);
		GameObject clip = Level.Obj("Clip", npc, 2, 6);
		clip.AddComponent<Animator>();
		MoveAnimation move = clip.AddComponent<MoveAnimation>();
		// animationStarted moves the parent to the clip's position (2, 6); animationMiddle sets
		// NumAnimScenario to -1.
		move.animationStarted();
		Assert.Equal(new Vector3(2, 6, 0), npc.transform.position);
		move.animationMiddle();
		Assert.Equal(-1, clip.GetComponent<Animator>().GetInteger("NumAnimScenario"));

		GameObject gamma = Level.Obj("Gamma", null, 0, 8);
		Animator gammaAnim = Level.Obj("Visuel", gamma, 0, 8).AddComponent<Animator>();
		// Gamma is given an empty points array; StopSpawning on its Visuel clears the Spawning
		// flag.
		gamma.AddComponent<GammaScript>()._pointsLongMovement = new GameObject[0];
		Host.Step();
		gammaAnim.SetBool("Spawning", true);
		gammaAnim.gameObject.AddComponent<VisuelPersoFunctions>().StopSpawning();
		Assert.False(gammaAnim.GetBool("Spawning"));

		GameObject walker = Body("Marcheur", 15, 5);
		Transform foot = Level.Obj("Pied", walker, 15, 4.5f).transform;
		Animator walkAnim = Level.Obj("Visuel", walker, 15, 5).AddComponent<Animator>();
		AnimationSimple simple = walker.AddComponent<AnimationSimple>();
		simple.groundCheck = foot;
		// The foot checks the ground layer. Falling at -3.7 gives EtatSaut -3 and not grounded; at
		// rest at y 0.1 it is grounded.
		simple.whatIsGround = 1 << Level.GroundLayer;
		walker.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -3.7f);
		Host.Step();
		Assert.Equal(-3, walkAnim.GetInteger("EtatSaut"));
		Assert.False(walkAnim.GetBool("Ground"));
		walker.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		walker.transform.position = new Vector3(15, 0.1f, 0);
		Host.Step();
		Assert.True(walkAnim.GetBool("Ground"));
	}

	[Fact]
	public void ActivatingAManagerRunsItsStepsFromFirstToLast()
	{
		GameObject manager = null, box = null;
		Level.Scene s = Load(x =>
		{
			box = Body("Box", 5, 3);
			manager = Manager(4,
				new MoveCharacter.MoveCharacterData { _cible = x.hero, _speed = 5.3f, _sens = 1, _suite = true, _numCutscene = 4 },
				new ActionChangeGravity.ChangeGravityData { _cible = box, _gravity = -1, _suite = true, _pause = 0.2f, _numCutscene = 4 },
				new ActionChangeMusic.ChangeMusicData { _newMusic = "Level", _fadeTime = 0.5f, _suite = true, _numCutscene = 4 });
			// The manager starts inactive, so _numAction stays -1 until it is switched on.
			manager.SetActive(false);
		});
		CinematicManager cm = manager.GetComponent<CinematicManager>();
		Host.Run(5);
		Assert.Equal(-1, cm._numAction);
		// On activation the move and gravity steps both run in the first frame and _numAction is
		// 1. The music step waits out the 0.2 s gravity pause, and its 0.5 s fade then ends the
		// chain.
		manager.SetActive(true);
		Host.Step();
		Assert.True(s.chara.anim.GetBool("Depart"));
		Assert.Equal(-1f, box.GetComponent<Rigidbody2D>().gravityScale);
		Assert.Equal(1, cm._numAction);
		Assert.False(SoundScript.instance.GetIsPlaying("Level"));
		Host.RunSeconds(0.3f);
		Assert.True(SoundScript.instance.GetIsPlaying("Level"));
		Assert.False(cm._ended);
		Host.RunSeconds(0.5f);
		Assert.True(cm._ended);
	}

	[Fact]
	public void AStepWithoutSuiteStopsTheChain()
	{
		GameObject box = null, mark = null;
		Load(x => { box = Body("Box", 5, 3); mark = Level.Obj("Mark"); });
		// The gravity step has no _suite, so after a second gravity is 0, mark is still active and
		// _numAction stays 0.
		GameObject manager = Manager(5, new ActionChangeGravity.ChangeGravityData { _cible = box, _gravity = 0 }, Hide(mark));
		Host.RunSeconds(1f);
		Assert.Equal(0f, box.GetComponent<Rigidbody2D>().gravityScale);
		Assert.True(mark.activeSelf);
		Assert.Equal(0, manager.GetComponent<CinematicManager>()._numAction);
	}
}
