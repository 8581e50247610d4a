/*
 * Exercises the boss and Trogoglux scripts inside a loaded level by advancing the simulation
 * through Host and checking positions, velocities, animator values, sounds and switch states. Each
 * test builds its scene through Load, which adds the requested sound objects, a projectiles entry
 * in the level's bibliotheque and a TrogogluxController before running the test's own setup.
 * Helpers such as BuildMachine, Toutou, Trog, Alpha, Beta and Gamma wire one foe's components and
 * fields. Prefabs that the scripts spawn are registered with Host.RegisterResource, and the
 * spawned copies are then found by their (Clone) names. The hero is driven by moving it into
 * zones, dashing, toggling invincibility or turning named switches on SwitchController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BossTests : Kit
{
	/// <summary>
	/// Layer mask containing only the hero's layer bit; it is given as the vridnix mask of hearts
	/// and of Toutou.
	/// </summary>
	const int Hero = 1 << Level.HeroLayer;

	/// <summary>
	/// Returns the Animator of the last Transform listed by GetComponentsInChildren; used on a
	/// doppelganger clone to read its Mort flag.
	/// </summary>
	static Animator Anim(GameObject go) { return go.GetComponentsInChildren<Transform>()[go.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>(); }

	// Loads the level with the objects the test adds and extra sounds, registry keys and musics.
	static Level.Scene Load(Action<Level.Scene> extra, string[] sounds = null, string[] musics = null, string scene = "level1_2", int monde = 1)
	{
		return Level.Load(scene, monde, extra: s =>
		{
			// Each sound gets a one-second clip: 44100 samples at 44100 Hz.
			foreach (string n in sounds ?? new string[0])
				Level.Obj(n, s.sound).AddComponent<AudioSource>().clip = AudioClip.Create(n, 44100, 1, 44100, false);
			foreach (string n in musics ?? new string[0])
			{
				GameObject m = Level.Obj(n, s.sound);
				// Music clips last 60 s (44100 × 60 samples at 44100 Hz) and also carry a
				// SoundFile.
				m.AddComponent<AudioSource>().clip = AudioClip.Create(n, 44100 * 60, 1, 44100, false);
				m.AddComponent<SoundFile>();
			}
			GameObject proj = Level.Obj("projectiles");
			// The key and its object are appended at the same end of two rebuilt arrays, so they
			// keep the same index; later tests extend the bibliotheque in the same paired way.
			s.bibliotheque._keys = new List<string>(s.bibliotheque._keys) { "projectiles" }.ToArray();
			s.bibliotheque._objets = new List<GameObject>(s.bibliotheque._objets) { proj }.ToArray();
			// The Trogoglux count starts at 2, and the Alpha test expects 1 after Alpha dies.
			Level.Obj("TrogogluxController").AddComponent<TrogogluxController>()._nbTrogoglux = 2;
			extra(s);
		});
	}

	// The hero dashes into a trigger zone (after leaving it), so the part sees GetDash().
	static void DashInto(Level.Scene s, GameObject zone)
	{
		MoveTo(s.hero, 0f, -0.1f, 2);
		// The dash coroutine starts before the move, so the hero is already dashing when it
		// reaches the zone.
		s.chara.StartCoroutine(s.chara.Dash());
		MoveTo(s.hero, zone.transform.position.x, zone.transform.position.y, 1);
	}

	/// <summary>
	/// A death counts only when the controller reports it and the end_failure sound is playing.
	/// </summary>
	static bool Dead(Level.Scene s) { return s.gc.getCharaIsDead() && Playing("end_failure"); }

	// ---- the giant machine ----

	class Machine
	{
		public MachineScript m;
		public GameObject detect, leg, kill, leg0, startCS, head, damage, sol;
		public Machine4Head h;
	}

	/// <summary>
	/// state picks which of the four Etat objects starts active, hearts registers a Coeur prefab,
	/// and close sets the head's circling speed; one Host.Step runs after loading, before the test
	/// takes over.
	/// </summary>
	static Machine BuildMachine(int state, bool hearts = false, float close = 0.01f)
	{
		Machine k = new Machine();
		if (hearts)
		{
			GameObject coeur = Level.Obj("Coeur", null, 0f, 0f, "Coeur");
			Body(coeur, RigidbodyType2D.Dynamic, 0f);
			Level.Box(coeur, 0.3f, 0.3f, true).enabled = false;
			CoeurRouxbot c = coeur.AddComponent<CoeurRouxbot>();
			c.speed = 300f;
			c.vridnix = Hero;
			c.walls = 1 << Level.WallLayer;
			// Spawned copies of this prefab are looked up later as Coeur(Clone).
			Host.RegisterResource("Prefabs/Foes/Coeur", coeur);
		}
		Load(s =>
		{
			GameObject g = Level.Obj("GeantRouxbot", null, 10f, 0.5f);
			Body(g, RigidbodyType2D.Kinematic);
			g.AddComponent<PolygonCollider2D>().enabled = false;
			GameObject[] states = new GameObject[4];
			for (int i = 0; i < 4; i++) { states[i] = O("Etat" + i, g, 10f, 0.5f); states[i].SetActive(i == state); }
			k.detect = O("Detect", states[0], 8f, 0.5f, 4f, 3f);
			k.detect.AddComponent<MachineDetectvridniX1>();
			k.leg = O("LeftLeg", states[0], 8f, 1.2f, 0.4f, 0.4f);
			Body(k.leg, RigidbodyType2D.Kinematic);
			GameObject point = O("PointLeve", states[0], 8f, 3.2f);
			k.kill = O("KillZone", states[0], 8f, 0.5f, 1.6f, 2f);
			k.kill.AddComponent<TriggerJambeKillvridniX>();
			k.startCS = O("StartCS", null, 0f, 0f);
			k.startCS.SetActive(false);
			k.leg0 = O("Leg0", states[0], 13f, 0.5f, 1f, 1f);
			Machine0Leg l0 = k.leg0.AddComponent<Machine0Leg>();
			l0._startCS = k.startCS;
			l0._leftLeg = k.leg;
			k.sol = O("DetectSol", states[1], 13f, 0.5f, 1f, 1f);
			k.sol.AddComponent<SpriteRenderer>();
			k.sol.AddComponent<Machine2DetectSol>()._startCS = k.startCS;
			GameObject middle = O("MiddleLeg", g, 10f, -0.3f);
			middle.AddComponent<PolygonCollider2D>().enabled = false;

			k.head = O("Head", g, 10f, 2.5f);
			k.h = k.head.AddComponent<Machine4Head>();
			k.h._distance = 2f;
			k.h._closeSpeed = close;
			k.h._longSpeed = 0.05f;
			k.h._pointsLongMovement = new[] { O("Long0", null, 12f, 4f), O("Long1", null, 14f, 4f) };
			k.h._cibleTir = s.hero;
			for (int i = 0; i < 2; i++)
			{
				GameObject origin = O("Origin" + i, k.head, 10f + i, 2f);
				GameObject tir = O("Tir" + i, origin, 10f + i, 2f, 0.2f, 0.2f);
				tir.GetComponent<Collider2D>().enabled = false;
				tir.AddComponent<SpriteRenderer>().enabled = false;
				GameObject pre = O("Prefire" + i, origin, 10f + i, 2f);
				pre.AddComponent<SpriteRenderer>().enabled = false;
				// Slot i of the three arrays holds origin i, its beam and its prefire, so each
				// trio stays matched by index.
				k.h._originsTir[i] = origin;
				k.h._tirs[i] = tir;
				k.h._prefires[i] = pre;
			}
			// Beam 0 and prefire 0 form the current pair at start.
			k.h.tir = k.h._tirs[0];
			k.h.prefire = k.h._prefires[0];
			k.h._triggerFlip = O("Flip", k.head, 10f, 2f);
			k.h._triggerFlip.SetActive(false);
			k.h._triggerHurt = O("Hurt", k.head, 10f, 2f);
			k.h._triggerHurt.SetActive(false);
			k.damage = O("Damage", k.h._triggerHurt, 10f, 2f, 1f, 1f);
			k.damage.AddComponent<Machine4Damage>();

			k.m = g.AddComponent<MachineScript>();
			k.m._state = state;
			k.m._statesObjects = states;
			k.m._leftLeg = k.leg;
			k.m._pointLeveJambe1 = point;
			k.m._middleLeg = middle;
			k.m._head = k.head;
			k.m._startCS = k.startCS;
			k.m._trigger = O("Trigger", null, 0f, 0f);
			// The hearts' target is at (12, 4); the heart test waits for a heart to reach exactly
			// this point.
			k.m._target = O("CibleCoeur0", null, 12f, 4f);
			k.m._spawn = new GameObject[8];
			// All eight spawn points sit at (14, 4), so a heart appears there whichever point is
			// used.
			for (int i = 0; i < 8; i++) k.m._spawn[i] = O("Spawn" + i, null, 14f, 4f);
			O("Switch", null, 0f, 0f).AddComponent<TriggerChangeStateMachine>();
		});
		Host.Step();
		return k;
	}

	[Fact]
	public void MachineStompsWhenTheHeroComesNearAndTheLegKillsHimUnderIt()
	{
		Machine k = BuildMachine(0);
		Level.Scene s = Level.current;
		float down = k.leg.transform.localPosition.y;
		// The hero stands at x 8, where Detect and KillZone are placed.
		MoveTo(s.hero, 8f, -0.1f, 1);
		float y1 = k.leg.transform.localPosition.y;
		Host.Step();
		// Once the stomp has begun, the leg rises 0.1 in local y per step.
		Assert.Equal(0.1f, k.leg.transform.localPosition.y - y1, 3);
		Assert.True(RunUntil(() => Mathf.Abs(k.leg.transform.localPosition.y - 2.7f) < 0.01f, 40));
		Host.Run(2);
		// Two runs after reaching 2.7 the leg is 0.2 lower, so it comes down at 0.1 per step, the
		// same rate it went up.
		Assert.Equal(0.2f, 2.7f - k.leg.transform.localPosition.y, 2);
		Assert.True(RunUntil(() => s.gc.getCharaIsDead(), 20));
		Assert.True(Playing("end_failure"));
		// After the kill, the leg returns to the starting local height saved in down.
		Assert.True(RunUntil(() => Mathf.Abs(k.leg.transform.localPosition.y - down) < 0.001f, 10));
	}

	[Fact]
	public void TwoDashesBreakTheLegAndTheSwitchMakesTheMachineJump()
	{
		Machine k = BuildMachine(0);
		Level.Scene s = Level.current;
		// The first dash leaves the state at 0. The second sets it to -1, hides the left leg and
		// shows StartCS.
		DashInto(s, k.leg0);
		Assert.Equal(0, k.m._state);
		DashInto(s, k.leg0);
		Assert.Equal(-1, k.m._state);
		Assert.False(k.leg.activeSelf);
		Assert.True(k.startCS.activeSelf);
		MoveTo(s.hero, 0f, -0.1f, 2);
		SwitchController.TurnSwitch("changeStateMachine", true);
		Host.Step();
		Rigidbody2D rb = k.m.GetComponent<Rigidbody2D>();
		Assert.Equal(1, k.m._state);
		// The jump phase sets layer 15, mass 500 and a dynamic body, and the switch is cleared
		// once it has been used.
		Assert.Equal(15, k.m.gameObject.layer);
		Assert.Equal(500f, rb.mass);
		Assert.Equal(RigidbodyType2D.Dynamic, rb.bodyType);
		Assert.False(SwitchController.interrupteurs["changeStateMachine"]);
		Host.RunSeconds(0.9f);
		// About 0.9 s after the switch, the body has not yet taken off. Within ten more steps it
		// moves up faster than 5 and sideways in the direction of _sens.
		Assert.True(rb.velocity.y < 1f);
		Assert.True(RunUntil(() => rb.velocity.y > 5f && rb.velocity.x * k.m._sens > 1f, 10));
	}

	[Fact]
	public void TwoDashesOnTheFallenMachineThenTheSwitchMakeItChargeFasterUntilTheWall()
	{
		Machine k = BuildMachine(1);
		Level.Scene s = Level.current;
		Rigidbody2D rb = k.m.GetComponent<Rigidbody2D>();
		// The machine's collider and wall mask are turned on so that its charge can meet the wall
		// placed at x 5.
		k.m.GetComponent<PolygonCollider2D>().enabled = true;
		k.m.whatIsWall = 1 << Level.WallLayer;
		Level.Solid("Mur", null, 5f, 0.5f, 1f, 2f, Level.WallLayer);
		DashInto(s, k.sol);
		DashInto(s, k.sol);
		Assert.Equal(-1, k.m._state);
		MoveTo(s.hero, 0f, -0.1f, 2);
		// One second after the second dash the machine is in Etat 2 with a dynamic body, and
		// StartCS appears only during the following second.
		Host.RunSeconds(1f);
		Assert.True(k.m._statesObjects[2].activeSelf);
		Assert.Equal(RigidbodyType2D.Dynamic, rb.bodyType);
		Assert.False(k.startCS.activeSelf);
		Host.RunSeconds(1f);
		Assert.True(k.startCS.activeSelf);
		SwitchController.TurnSwitch("changeStateMachine", true);
		Host.Step();
		Assert.Equal(2, k.m._state);
		Assert.Equal(0, k.m.gameObject.layer);
		// v holds the previous step's x velocity. A step counts when that velocity drops by
		// exactly 1, and 15 to 20 of the 40 steps must do so. The machine, built at x 10, must end
		// between x 5.9 and 7.3, near the wall at x 5.
		float v = rb.velocity.x;
		int grew = 0;
		for (int i = 0; i < 40; i++, v = rb.velocity.x)
		{
			Host.Step();
			if (rb.velocity.x == v - 1f) grew++;
		}
		Assert.InRange(grew, 15, 20);
		Assert.InRange(k.m.transform.position.x, 5.9f, 7.3f);
	}

	[Fact]
	public void InStateThreeTheHeadWandersFiresAndTwoDashesEndIt()
	{
		Machine k = BuildMachine(3);
		Level.Scene s = Level.current;
		Rigidbody2D rb = k.m.GetComponent<Rigidbody2D>();
		// In state 3 the body starts kinematic and the head's hurt trigger is active.
		Assert.Equal(RigidbodyType2D.Kinematic, rb.bodyType);
		Assert.True(k.h._triggerHurt.activeSelf);
		bool fired = false;
		// At some step within 130 steps, both beams must be shown together.
		for (int i = 0; i < 130; i++)
		{
			Host.Step();
			fired |= k.h._tirs[0].GetComponent<SpriteRenderer>().enabled && k.h._tirs[1].GetComponent<SpriteRenderer>().enabled;
		}
		Assert.True(fired);
		// The machine must have left (10, 0.5), where it was built.
		Assert.NotEqual(new Vector3(10f, 0.5f, 0f), k.m.transform.position);
		DashInto(s, k.damage);
		DashInto(s, k.damage);
		// One step after the second dash: state 4, the head destroyed so that it compares equal to
		// null, a dynamic body and mass 7.
		Host.Step();
		Assert.Equal(4, k.m._state);
		Assert.True(k.head == null);
		Assert.Equal(RigidbodyType2D.Dynamic, rb.bodyType);
		Assert.Equal(7f, rb.mass);
	}

	// Every close point the head and Gamma reach lies on the circle of radius _distance.
	[Fact]
	public void CloseMovesOfTheHeadAndOfGammaStayOnTheirCircle()
	{
		// A close speed of 100 for both makes every close move large, so each step tests the
		// radius: 2 for the head and 3 for Gamma.
		Machine k = BuildMachine(3, false, 100f);
		GammaScript gamma = null;
		Host.Build(() => gamma = Gamma(Level.current, true, 100f));
		for (int i = 0; i < 170; i++)
		{
			Host.Step();
			Assert.Equal(2f, ((Vector2)k.head.transform.localPosition).magnitude, 3);
			Assert.Equal(3f, ((Vector2)gamma.transform.localPosition).magnitude, 3);
		}
	}

	[Fact]
	public void HeartsComeEveryFifteenSecondsFlyToTheTargetAndHomeOnTheHero()
	{
		Machine k = BuildMachine(3, true);
		Level.Scene s = Level.current;
		// No heart exists after 14.8 s, and one appears within 20 more steps, by about 15.2 s at
		// 0.02 s a step.
		Host.RunSeconds(14.8f);
		Assert.Null(GameObject.Find("Coeur(Clone)"));
		Assert.True(RunUntil(() => GameObject.Find("Coeur(Clone)") != null, 20));
		GameObject c = GameObject.Find("Coeur(Clone)");
		// A new heart starts at the spawn point (14, 4).
		Assert.Equal(new Vector2(14f, 4f), (Vector2)c.transform.position);
		Host.RunSeconds(1.02f);
		float x = c.transform.position.x;
		Host.Step();
		// About a second later the heart moves 0.22 to the left per step, toward the target at
		// (12, 4).
		Assert.Equal(-0.22f, c.transform.position.x - x, 3);
		Assert.True(RunUntil(() => (Vector2)c.transform.position == new Vector2(12f, 4f), 20));
		// At the target the heart's collider is off. Roughly a second later it comes on, and the
		// heart moves down-left until the hero is dead.
		Assert.False(c.GetComponent<Collider2D>().enabled);
		Host.RunSeconds(1.04f);
		Assert.True(c.GetComponent<Collider2D>().enabled);
		Vector2 v = c.GetComponent<Rigidbody2D>().velocity;
		Assert.True(v.x < 0f && v.y < 0f);
		Assert.True(RunUntil(() => Dead(s), 200));
	}

	[Fact]
	public void TheSwitchTakesTheRetreatedMachineToStateThreeWhereHeartsCome()
	{
		Machine k = BuildMachine(2, true);
		Assert.True(RunUntil(() => k.startCS.activeSelf, 200));
		SwitchController.TurnSwitch("changeStateMachine", true);
		Host.Step();
		Assert.Equal(3, k.m._state);
		Assert.True(RunUntil(() => GameObject.Find("Coeur(Clone)") != null, 800));
	}

	[Fact]
	public void AHeartInsideACibleCoeurStopsSteeringAndAWallDestroysIt()
	{
		Machine k = BuildMachine(3, true);
		// A 4 × 4 box with CibleCoeur around the target holds the heart. Moving the hero far left
		// must then leave the heart's velocity unchanged.
		Level.Box(k.m._target, 4f, 4f, true);
		k.m._target.AddComponent<CibleCoeur>();
		Assert.True(RunUntil(() => GameObject.Find("Coeur(Clone)") != null, 800));
		GameObject c = GameObject.Find("Coeur(Clone)");
		Assert.True(RunUntil(() => c.GetComponent<Collider2D>().enabled, 150));
		Host.Run(2);
		Vector2 v = c.GetComponent<Rigidbody2D>().velocity;
		Assert.True(v.x < 0f);
		MoveTo(Level.current.hero, -17f, 0.1f, 3);
		Assert.Equal(v, c.GetComponent<Rigidbody2D>().velocity);
		// A wall placed at the heart's position destroys it within two runs, and the hero
		// survives.
		Level.Solid("Mur", null, c.transform.position.x, c.transform.position.y, 1f, 1f, Level.WallLayer);
		Host.Run(2);
		Assert.True(c == null);
		Assert.False(Level.current.gc.getCharaIsDead());
	}

	// ---- the Brain ----

	[Fact]
	public void BrainSwaysAroundTheHeroAndFiresItsChargedBeam()
	{
		BossBrain b = null;
		Level.Scene s = Load(sc =>
		{
			GameObject g = Level.Obj("Brain", null, 0f, 4f);
			Body(g, RigidbodyType2D.Kinematic);
			b = g.AddComponent<BossBrain>();
			b._sourceMove = g;
			b._originTir = O("Origin", g, 0f, 4f);
			b.tir = O("Tir", b._originTir, 0f, 4f, 0.2f, 0.2f);
			b.tir.GetComponent<Collider2D>().enabled = false;
			b.tir.AddComponent<SpriteRenderer>().enabled = false;
			b.prefire = O("Prefire", b._originTir, 0f, 4f);
			b.prefire.AddComponent<SpriteRenderer>().enabled = false;
			b._oeil2 = O("Oeil2", g, 0f, 4f);
			b._oeil2.AddComponent<SpriteRenderer>().enabled = false;
			b._cibleTir = sc.hero;
			b._moveOK = true;
			b._shootOK = true;
			b.speed = 4f;
		});
		Rigidbody2D rb = b.GetComponent<Rigidbody2D>();
		SpriteRenderer eye = b._oeil2.GetComponent<SpriteRenderer>();
		Host.Run(2);
		// With speed 4 the brain first moves right at exactly (4, 0), and it turns back only after
		// passing x 1.9.
		Assert.Equal(new Vector2(4f, 0f), rb.velocity);
		Assert.True(RunUntil(() => rb.velocity.x < 0f, 60));
		Assert.True(b.transform.position.x > 1.9f);
		// The second eye lights when the charge begins, and the prefire then grows 0.1 in x scale
		// per step.
		Assert.True(RunUntil(() => eye.enabled, 80));
		Host.Step();
		float p = b.prefire.transform.localScale.x;
		Host.Step();
		Assert.Equal(0.1f, b.prefire.transform.localScale.x - p, 3);
		// Within 12 steps the beam's collider and sprite are on, and the beam then shrinks 0.01 in
		// x scale per step.
		Assert.True(RunUntil(() => b.tir.GetComponent<Collider2D>().enabled, 12));
		Assert.True(b.tir.GetComponent<SpriteRenderer>().enabled);
		Host.Step();
		float t = b.tir.transform.localScale.x;
		Host.Step();
		Assert.Equal(-0.01f, b.tir.transform.localScale.x - t, 3);
		// StartBrain(3) cuts the shot at once, turning the collider off and setting both scales to
		// 0. The eye goes dark within 1.1 s.
		b.StartBrain(3);
		Assert.False(b.tir.GetComponent<Collider2D>().enabled);
		Assert.Equal(0f, b.tir.transform.localScale.x);
		Assert.Equal(0f, b.prefire.transform.localScale.x);
		Host.RunSeconds(1.1f);
		Assert.False(eye.enabled);
	}

	// ---- Toutou ----

	static readonly string[] ToutouSounds = { "Toutou_Hurt", "Toutou_preDeath", "Toutou_Death" };

	/// <summary>
	/// Toutou follows the hero at speed 180. Its three cinematic objects start inactive, and the
	/// tests check which of them become active.
	/// </summary>
	static FollowerScript Toutou(Level.Scene s, float x, float y)
	{
		GameObject t = Level.Obj("Toutou", null, x, y);
		Body(t, RigidbodyType2D.Dynamic, 0f);
		Level.Box(t, 0.5f, 0.5f, true);
		t.AddComponent<Animator>();
		t.AddComponent<AudioSource>();
		O("Blessure", t, x, y).AddComponent<SpriteRenderer>();
		FollowerScript f = t.AddComponent<FollowerScript>();
		f.leader = s.hero.transform;
		f.speed = 180f;
		f.vridnix = Hero;
		f.starter = O("Starter", null, 0f, 0f);
		f.starter2 = O("Starter2", null, 0f, 0f);
		f.stopper = O("Stopper", null, 0f, 0f);
		f.starter.SetActive(false);
		f.starter2.SetActive(false);
		f.stopper.SetActive(false);
		s.cinematic.AddComponent<CameraShake>();
		s.cinematic.AddComponent<ActionEnableControl>();
		return f;
	}

	static GameObject Crate(float vx, float vy)
	{
		GameObject c = Level.Obj("Caisse", null, -30f, 10f, "Caisse");
		Body(c, RigidbodyType2D.Kinematic).velocity = new Vector2(vx, vy);
		Level.Box(c, 0.5f, 0.5f, true);
		return c;
	}

	/// <summary>
	/// The crate is moved onto Toutou, then put back at (-30, 10), and a step runs so that it has
	/// left Toutou before the next hit.
	/// </summary>
	static void Hit(GameObject crate, FollowerScript f)
	{
		MoveTo(crate, f.transform.position.x, f.transform.position.y, 1);
		crate.transform.position = new Vector3(-30f, 10f, 0f);
		Host.Step();
	}

	[Fact]
	public void ToutouChasesTheHeroCratesHurtThenKillItAndItsTouchKills()
	{
		FollowerScript f = null;
		Level.Scene s = Load(sc => f = Toutou(sc, -12f, -5.9f), ToutouSounds, new[] { "Buddy", "wind", "The Watcher" }, "level1_midBoss");
		Rigidbody2D rb = f.GetComponent<Rigidbody2D>();
		Animator a = f.GetComponent<Animator>();
		// For about 0.9 s Toutou stays still while Buddy plays. By 1.1 s it moves at (3.6, 1.8),
		// and 3.6 equals its speed of 180 times the 0.02 s step.
		Host.RunSeconds(0.9f);
		Assert.Equal(Vector2.zero, rb.velocity);
		Assert.True(SoundScript.instance.GetIsPlaying("Buddy"));
		Host.RunSeconds(0.2f);
		Assert.Equal(3.6f, rb.velocity.x, 3);
		Assert.Equal(1.8f, rb.velocity.y, 3);
		GameObject crate = Crate(4f, 0f);
		Hit(crate, f);
		// A first hit plays Toutou_Hurt, leaves 1 life point and raises the speed from 180 to 210;
		// Hurt clears within 0.2 s.
		Assert.True(Playing("Toutou_Hurt"));
		Assert.True(a.GetBool("Hurt"));
		Assert.Equal(1, a.GetInteger("LifePoints"));
		Assert.Equal(210f, f.speed);
		Host.RunSeconds(0.2f);
		Assert.False(a.GetBool("Hurt"));
		Host.RunSeconds(0.85f);
		// The second hit, about a second later, starts the death sequence: starter2 turns on,
		// escape is blocked, and time slows to 0.2 until it returns to 1. Then come the stopper,
		// the death sound and the starter while wind plays, and Toutou is destroyed about a second
		// later.
		Hit(crate, f);
		Assert.True(f.starter2.activeSelf);
		Assert.False(s.gc.echapOK);
		Assert.True(Playing("Toutou_preDeath"));
		Assert.Equal(0.2f, Time.timeScale);
		Assert.True(RunUntil(() => Time.timeScale == 1f, 200));
		Assert.True(f.stopper.activeSelf);
		Host.RunSeconds(1.25f);
		Assert.True(Playing("Toutou_Death"));
		Assert.True(a.GetBool("Death"));
		Assert.True(f.starter.activeSelf);
		Assert.True(SoundScript.instance.GetIsPlaying("wind"));
		Host.RunSeconds(1.05f);
		Assert.True(f == null);

		// A fresh load puts Toutou at (-1, -0.1), beside the hero, to check that its touch kills.
		s = Load(sc => f = Toutou(sc, -1f, -0.1f), ToutouSounds, new[] { "Buddy", "The Watcher" });
		Assert.True(RunUntil(() => Dead(s), 100));
	}

	// A crate moving fast to the left hurts Toutou like one moving right; a slow one does not.
	[Fact]
	public void OnlyAFastCrateHurtsToutouWhicheverWayItMoves()
	{
		FollowerScript f = null;
		Load(sc => f = Toutou(sc, -4f, -1.9f), ToutouSounds);
		Host.RunSeconds(0.5f);
		// A crate at (-3, 0.5) leaves Toutou unhurt, while one at (-4, 0.5) hurts it, just as the
		// crate moving right at 4 did in the previous test.
		Hit(Crate(-3f, 0.5f), f);
		Assert.False(f.GetComponent<Animator>().GetBool("Hurt"));
		Hit(Crate(-4f, 0.5f), f);
		Assert.True(f.GetComponent<Animator>().GetBool("Hurt"));
		Assert.Equal(1, f.GetComponent<Animator>().GetInteger("LifePoints"));
	}

	// ---- the Trogogluxes ----

	static GameObject Trog(string name, GameObject parent, float x, float y)
	{
		GameObject t = Level.Obj(name, parent, x, y, "Trogoglux");
		Body(t).constraints = RigidbodyConstraints2D.FreezeRotation;
		Level.Box(t, 0.8f, 0.8f);
		Level.Box(t, 1.2f, 1f, true);
		// GroundCheck must stay the first child, because Alpha and Beta take GetChild(0) as their
		// ground check.
		O("GroundCheck", t, x, y - 0.45f);
		O("C2", t, x, y);
		O("C3", t, x, y);
		O("Bouche", t, x + 0.3f, y + 0.2f);
		O("Bouche2", t, x + 0.3f, y - 0.2f);
		GameObject v = O("Visuel", t, x, y);
		v.AddComponent<SpriteRenderer>().size = new Vector3(0.8f, 0.8f, 1f);
		v.AddComponent<Animator>();
		return t;
	}

	// Walls on both sides of a stretch of floor, and the hero far away on the left.
	static void Confine(Level.Scene s, float left, float right)
	{
		Level.Solid("MurG", null, left, 0.5f, 0.5f, 2f, Level.WallLayer);
		Level.Solid("MurD", null, right, 0.5f, 0.5f, 2f, Level.WallLayer);
		// The hero starts far to the left, at (-17, 0.1).
		s.hero.transform.position = new Vector3(-17f, 0.1f, 0f);
	}

	// The hero's trigger reaches a thing beside it without the solid boxes meeting.
	static void Beside(Level.Scene s, GameObject go)
	{
		// The hero stops 0.8 to the left of the target's centre.
		MoveTo(s.hero, go.transform.position.x - 0.8f, go.transform.position.y, 1);
	}

	static void Wall(string name, float x, float y, float h)
	{
		GameObject w = Level.Obj(name, null, x, y, "Walls", Level.WallLayer);
		Level.Box(w, 1f, h);
		// A wider child edge box (1.4) tagged Walls lies over the solid wall, which is 1 wide.
		Level.Box(O(name + "Bord", w, x, y), 1.4f, h, true).gameObject.tag = "Walls";
	}

	[Fact]
	public void AlphaWalksShootsABouncingShotThatPlantsAndIsBeatenByAnInvincibleHero()
	{
		GameObject shot = Level.Obj("MissileTrog");
		Body(shot, RigidbodyType2D.Dynamic, 0f);
		Level.Box(shot, 0.2f, 0.2f);
		shot.AddComponent<BouncingShots>();
		O("Visuel", shot, 0f, 0f).AddComponent<Animator>();
		// The shot prefab is registered before loading, so that Alpha's shots appear as
		// MissileTrog(Clone).
		Host.RegisterResource("Prefabs/Foes/MissileTrog", shot);
		AlphaScript a = null;
		Level.Scene s = Load(sc =>
		{
			a = Alpha(sc);
			Wall("MurA", 14f, 4f, 3f);
			Wall("MurB", 19f, 4f, 3f);
		});
		Host.Run(3);
		// Alpha walks at its maxSpeed of 2 in direction sens 1.
		Assert.Equal(2f, a.GetComponent<Rigidbody2D>().velocity.x);
		Assert.True(a.anim.GetBool("Depart"));
		// The Depart flag clears within 350 steps, and no shot exists until then. A shot appears
		// within 30 more steps under the projectiles object that Load added.
		Assert.True(RunUntil(() => !a.anim.GetBool("Depart"), 350));
		Assert.Null(GameObject.Find("MissileTrog(Clone)"));
		Assert.True(RunUntil(() => GameObject.Find("MissileTrog(Clone)") != null, 30));
		GameObject m = GameObject.Find("MissileTrog(Clone)");
		Assert.Equal("projectiles", m.transform.parent.name);
		Host.RunSeconds(0.22f);
		// The shot flies left at speed 5, the value of speedMissile.
		Assert.Equal(-5f, m.GetComponent<Rigidbody2D>().velocity.x, 3);
		BouncingShots b = m.GetComponent<BouncingShots>();
		// The shot is placed between the walls at x 14 and 19. After the third counted bounce its
		// x velocity turns to +5 and Rebond is set.
		m.transform.position = new Vector3(16.5f, 4f, -1f);
		Assert.True(RunUntil(() => b.GetCompteurExplo() == 3, 100));
		Host.Step();
		Assert.Equal(5f, m.GetComponent<Rigidbody2D>().velocity.x, 3);
		Assert.True(b.GetComponentsInChildren<Animator>()[0].GetBool("Rebond"));
		// Once planted, the shot has no Rigidbody2D and is on layer 16.
		Assert.True(RunUntil(() => b.GetIsPlanted(), 300));
		Assert.True(m.GetComponent<Rigidbody2D>() == null);
		Assert.Equal(16, m.layer);

		// An invincible hero beside Alpha stuns it and takes one of its two life points.
		s.chara.StartInvicible(true);
		s.chara.DisplayInvicible(true);
		Beside(s, a.gameObject);
		Assert.True(a.anim.GetBool("Stunned"));
		Assert.Equal(1, a.anim.GetInteger("Lifepoints"));
		// The hero leaves and invincibility is off for two runs. The second touch then takes the
		// last life point, lowers the controller's count from 2 to 1 and removes Alpha within 1.05
		// s.
		MoveTo(s.hero, -17f, -0.1f, 2);
		s.chara.StartInvicible(false);
		Host.Run(2);
		s.chara.StartInvicible(true);
		Beside(s, a.gameObject);
		Assert.Equal(0, a.anim.GetInteger("Lifepoints"));
		Assert.Equal(1, GameObject.Find("TrogogluxController").GetComponent<TrogogluxController>()._nbTrogoglux);
		GameObject alpha = a.gameObject;
		Host.RunSeconds(1.05f);
		Assert.True(alpha == null);
	}

	[Fact]
	public void AShotLodgedInATurnedLevelFacesAwayFromTheWall()
	{
		GameObject shot = null;
		Level.Scene s = Load(sc =>
		{
			Wall("MurA", 14f, 4f, 3f);
			Wall("MurB", 17f, 4f, 3f);
			shot = Level.Obj("Tir", null, 15.5f, 4f);
			Body(shot, RigidbodyType2D.Dynamic, 0f);
			Level.Box(shot, 0.2f, 0.2f);
			shot.AddComponent<BouncingShots>();
			O("Visuel", shot, 15.5f, 4f).AddComponent<Animator>();
		});
		// The level is turned 90° with the hero's gravity off. The shot sent left between the
		// walls at x 14 and 17 must lodge facing 90° in z.
		s.hero.GetComponent<Rigidbody2D>().gravityScale = 0f;
		s.level.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		BouncingShots b = shot.GetComponent<BouncingShots>();
		b.SetDirection(new Vector2(-5f, 0f));
		Assert.True(RunUntil(() => b.GetIsPlanted(), 300));
		Assert.Equal(90f, shot.transform.eulerAngles.z, 1);
	}

	static AlphaScript Alpha(Level.Scene s)
	{
		// Alpha stands at (5, 0) under a Trogogluxes parent, between walls at x -7 and 12.
		GameObject t = Trog("Alpha", Level.Obj("Trogogluxes"), 5f, 0f);
		AlphaScript a = t.AddComponent<AlphaScript>();
		a.sens = 1;
		a.maxSpeed = 2f;
		a.speedMissile = 5;
		a.lifepoints = 2;
		a.groundCheck = t.transform.GetChild(0);
		a.whatIsGround = 1 << Level.GroundLayer;
		a.whatIsWall = 1 << Level.WallLayer;
		Confine(s, -7f, 12f);
		return a;
	}

	[Fact]
	public void AlphaKillsAHeroThatIsNotInvincible()
	{
		AlphaScript a = null;
		Level.Scene s = Load(sc => a = Alpha(sc));
		// After three runs, a hero who is not invincible dies on reaching Alpha.
		Host.Run(3);
		Beside(s, a.gameObject);
		Assert.True(Dead(s));
	}

	[Fact]
	public void BetaPatrolsFlipsGravityDashesIntoWallsUntilStunnedAndKills()
	{
		BetaScript up = null, dash = null;
		Level.Scene s = Load(sc =>
		{
			// The Beta at x 18 has a layer-20 target straight above it, which matches its
			// whatIsvridniX mask. It therefore flips its gravity to -1, turns 180° and moves up at
			// 20.
			up = Beta(Trog("Beta", null, 18f, 0f));
			O("CibleShot", null, 18f, 8f, 0.5f, 0.5f).layer = 20;
			dash = Beta(Trog("Beta", null, 6f, 0f));
			Level.Solid("MurBeta", null, 3.5f, 0.5f, 1f, 2f, Level.WallLayer);
		});
		Host.Run(2);
		Rigidbody2D rb = up.GetComponent<Rigidbody2D>();
		Assert.Equal(-1f, rb.gravityScale);
		Assert.Equal(180f, up.transform.eulerAngles.z, 2);
		Assert.Equal(new Vector2(0f, 20f), rb.velocity);
		Assert.Equal(new Vector2(2f, 0f), dash.GetComponent<Rigidbody2D>().velocity);
		// A layer-20 target at (12, -0.25) makes the Beta at x 6 reach -20 in x. SpeedState 2 then
		// brings maxSpeed down to 1, and about 3 s after SpeedState 0, maxSpeed is 0 while
		// touching the Beta still kills.
		O("CibleShot", null, 12f, -0.25f, 0.5f, 0.5f).layer = 20;
		Host.Step();
		Assert.True(RunUntil(() => dash.GetComponent<Rigidbody2D>().velocity.x == -20f, 5));
		Assert.True(RunUntil(() => dash.anim.GetInteger("SpeedState") == 2, 30));
		Assert.Equal(1f, dash.maxSpeed);
		Assert.True(RunUntil(() => dash.anim.GetInteger("SpeedState") == 0, 100));
		Assert.True(dash.maxSpeed > 0f);
		Host.RunSeconds(3.05f);
		Assert.Equal(0f, dash.maxSpeed);
		MoveTo(s.hero, dash.transform.position.x, dash.transform.position.y, 1);
		Assert.True(Dead(s));
	}

	[Fact]
	public void AStunnedBetaLandingOnWallsAfterALevelTurnLosesALifePoint()
	{
		BetaScript b = null;
		GameObject ball = null;
		Level.Scene s = Load(sc =>
		{
			b = Beta(Trog("Beta", Level.Obj("Trogogluxes"), 6f, 0f));
			b.lifepoints = 2;
			Level.Solid("MurBeta", null, 3.5f, 0.5f, 1f, 2f, Level.WallLayer);
			GameObject r = Level.Obj("RotationController");
			r.AddComponent<RotationController>().prefabCaillou = Level.Obj("Caillou");
			Host.RegisterResource("Prefabs/FX/sphereRot_ramassage", Level.Obj("Explosion"));
			// The rotation controller, Cythoteks and an empty enemy2 entry are appended with their
			// keys in matching order.
			sc.bibliotheque._keys = new List<string>(sc.bibliotheque._keys) { "rotationController", "cythoteks", "enemy2" }.ToArray();
			sc.bibliotheque._objets = new List<GameObject>(sc.bibliotheque._objets) { r, Level.Obj("Cythoteks"), null }.ToArray();
			ball = O("Boule", Level.Obj("Rotations", sc.level), 40f, 10f, 0.5f, 0.5f);
			ball.AddComponent<SpriteRenderer>();
			ball.AddComponent<RotationBall>().sens = 1;
			sc.death.SetActive(false);
		}, scene: "level3_2", monde: 3);
		Host.Run(2);
		O("CibleShot", null, 12f, -0.25f, 0.5f, 0.5f).layer = 20;
		Assert.True(RunUntil(() => b.anim.GetInteger("SpeedState") == 0, 300));
		// Moving the ball onto the hero starts a level turn. Once GameController.rotationNow
		// clears, a floor is laid 1.5 below the Beta, and landing on it sets Damage and leaves 1
		// life point.
		MoveTo(ball, s.hero.transform.position.x, s.hero.transform.position.y, 1);
		Assert.True(RunUntil(() => !GameController.rotationNow, 60));
		Wall("Sol", b.transform.position.x, b.transform.position.y - 1.5f, 1f);
		Assert.True(RunUntil(() => b.anim.GetBool("Damage"), 100));
		Assert.Equal(1, b.anim.GetInteger("Lifepoints"));
	}

	static BetaScript Beta(GameObject t)
	{
		BetaScript b = t.AddComponent<BetaScript>();
		b.sens = 1;
		b.maxSpeed = 2f;
		b.timeStopStun = 10;
		b.groundCheck = t.transform.GetChild(0);
		b.whatIsGround = 1 << Level.GroundLayer;
		b.whatIsWall = 1 << Level.WallLayer;
		// Layer 20 is the layer the tests give to the CibleShot targets.
		b.whatIsvridniX = 1 << 20;
		return b;
	}

	static GammaScript Gamma(Level.Scene s, bool ready, float close = 0.01f)
	{
		// Gamma sits under a pivot at (20, 4), and the circle test checks that its local distance
		// from the pivot stays at _distance 3.
		GameObject pivot = Level.Obj("GammaPivot", null, 20f, 4f);
		GameObject g = Level.Obj("Gamma", pivot, 20f, 4f, "Trogoglux");
		g.AddComponent<PolygonCollider2D>().isTrigger = true;
		GameObject v = O("Visuel", g, 20f, 4f);
		v.AddComponent<SpriteRenderer>();
		v.AddComponent<Animator>();
		GammaScript gs = g.AddComponent<GammaScript>();
		gs._ready = ready;
		gs._lifepoints = 3;
		gs._distance = 3f;
		gs._closeSpeed = close;
		gs._longSpeed = 0.01f;
		gs._pointsLongMovement = new[] { O("GLong", null, 20f, 4f) };
		// Doppelgangers spawn at (10, 0), inside the stretch that the spawn test confines between
		// x 6 and 14.
		gs._pointsSpawn = new[] { O("GSpawn", null, 10f, 0f) };
		gs._particleSpawn = O("Particles", null, 0f, 0f);
		gs._particleSpawn.AddComponent<ParticleSystem>();
		gs._doppelgangersParent = Level.Obj("Doppelgangers").transform;
		return gs;
	}

	[Fact]
	public void GammaSpawnsADoppelgangerThatKillsIsBeatenByAnInvincibleHeroFadesAndIsRelaunched()
	{
		// The doppelganger prefab is a hero with a DoppelgangerScript, and its second
		// BoxCollider2D is enlarged to 1.2 × 1.2.
		GameObject doppel = Level.Hero(0f, 0f);
		doppel.name = "Doppelganger";
		doppel.AddComponent<DoppelgangerScript>();
		doppel.GetComponents<BoxCollider2D>()[1].size = new Vector2(1.2f, 1.2f);
		Host.RegisterResource("Prefabs/Foes/Doppelganger", doppel);
		GammaScript g = null;
		Level.Scene s = Load(sc =>
		{
			g = Gamma(sc, true);
			Confine(sc, 6f, 14f);
			O("Relaunch", null, 0f, 0f).AddComponent<TriggerRelaunchTrogoglux>();
		});
		// Spawning starts between 3.4 s and 3.6 s with the particles playing, and the clone joins
		// the doppelgangers parent within 30 steps.
		Host.RunSeconds(3.4f);
		Assert.False(g.anim.GetBool("Spawning"));
		Host.RunSeconds(0.2f);
		Assert.True(g.anim.GetBool("Spawning"));
		Assert.True(g._particleSpawn.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(RunUntil(() => g._doppelgangersParent.childCount == 1, 30));
		GameObject clone = g._doppelgangersParent.GetChild(0).gameObject;
		CharacterControllerScript cc = clone.GetComponent<CharacterControllerScript>();
		// The clone has no control at first and gets it within 60 steps, with its Spawn flag set.
		Assert.False(cc.controlOK);
		Assert.True(RunUntil(() => cc.controlOK, 60));
		Assert.True(cc.anim.GetBool("Spawn"));

		s.chara.StartInvicible(true);
		s.chara.DisplayInvicible(true);
		// An invincible hero reaching Gamma stuns it and takes it from 3 to 2 life points. Its
		// sprite stays opaque for 1.5 s, fades to 0, stays hidden a further second and returns to
		// 1 after SetVisible(true).
		MoveTo(s.hero, g.transform.position.x, g.transform.position.y, 1);
		Assert.True(g.anim.GetBool("Stunned"));
		Assert.Equal(2, g.anim.GetInteger("Lifepoints"));
		SpriteRenderer sr = g.anim.GetComponent<SpriteRenderer>();
		Host.RunSeconds(1.5f);
		Assert.True(sr.color.a > 0.9f);
		Assert.True(RunUntil(() => sr.color.a == 0f, 60));
		Host.RunSeconds(1f);
		Assert.Equal(0f, sr.color.a);
		g.SetVisible(true);
		Assert.True(RunUntil(() => sr.color.a == 1f, 30));

		// The RelaunchTrog switch makes Gamma ready again with 4 s between spawns, and the switch
		// is cleared after use.
		g._ready = false;
		SwitchController.TurnSwitch("RelaunchTrog", true);
		Host.Step();
		Assert.True(g._ready);
		Assert.Equal(4f, g._timeBetweenSpawn);
		Assert.False(SwitchController.interrupteurs["RelaunchTrog"]);

		// With invincibility off, touching the clone kills the hero.
		s.chara.StartInvicible(false);
		MoveTo(s.hero, -17f, -0.1f, 2);
		Beside(s, clone);
		Assert.True(Dead(s));
	}

	[Fact]
	public void ADoppelgangerTouchingGammaHurtsItAndDiesWhileAnInvincibleHeroDestroysIt()
	{
		GameObject doppel = Level.Hero(0f, 0f);
		doppel.name = "Doppelganger";
		doppel.AddComponent<DoppelgangerScript>();
		Host.RegisterResource("Prefabs/Foes/Doppelganger", doppel);
		GammaScript g = null;
		Level.Scene s = Load(sc =>
		{
			g = Gamma(sc, false);
			O("Spawner", null, 0f, 0f).AddComponent<TriggerSpawnDoppelganger>();
		});
		// The SpawnDoppel switch spawns a clone even though Gamma is not ready, and the switch is
		// cleared within two runs.
		g.LaunchParticle();
		SwitchController.TurnSwitch("SpawnDoppel", true);
		Host.Run(2);
		Assert.False(SwitchController.interrupteurs["SpawnDoppel"]);
		GameObject clone = g._doppelgangersParent.GetChild(0).gameObject;
		Host.RunSeconds(1f);
		// The clone's gravity is turned off before it is moved onto Gamma. Touching Gamma takes it
		// from 3 to 2 life points and sets the clone's Mort flag, and the clone is destroyed
		// within 0.55 s.
		clone.GetComponent<Rigidbody2D>().gravityScale = 0f;
		MoveTo(clone, g.transform.position.x, g.transform.position.y, 1);
		Assert.True(g.GetDamaged());
		Assert.Equal(2, g._lifepoints);
		Assert.True(Anim(clone).GetBool("Mort"));
		Host.RunSeconds(0.55f);
		Assert.True(clone == null);

		g.anim.SetBool("Stunned", false);
		SwitchController.TurnSwitch("SpawnDoppel", true);
		Host.RunSeconds(1f);
		clone = g._doppelgangersParent.GetChild(0).gameObject;
		s.chara.StartInvicible(true);
		// A second clone touched by an invincible hero is destroyed within one step, and the hero
		// stays alive.
		MoveTo(s.hero, clone.transform.position.x, clone.transform.position.y, 1);
		Host.Step();
		Assert.True(clone == null);
		Assert.False(s.gc.getCharaIsDead());
	}
}
