/*
 * Builds enemies by hand inside level1_2 and checks their timing, movement and kills step by step:
 * the patrolling and fixed guards, Cythoteks, Rouxbots with their spawners and count, the ghost,
 * plants, projectiles, the Megamolon, Naqq lances and stalactite missiles. Walker is the shared
 * builder for walking foes and adds the Sprite child last, which is what Anim relies on when it
 * reads the last Transform's Animator. Prefab registers a resource with Host under a path, and
 * tests call it before the foes that use it are built. Several tests set the static
 * GameController.end, GameController.rotationNow or a SwitchController switch mid-run to change
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : Kit
{
	/// <summary>
	/// Shorthand for Level.Obj with the same arguments: name, parent, position, tag and layer.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x, float y, string tag = null, int layer = 0)
	{
		return Level.Obj(name, parent, x, y, tag, layer);
	}

	static Level.Scene Load(Action<Level.Scene> extra)
	{
		// Every test loads level1_2 with the same two extra arguments and adds its own objects in
		// the callback.
		return Level.Load("level1_2", 1, 2, extra);
	}

	/// <summary>
	/// Appends the key and its object to the library's two arrays, which stay index-aligned because
	/// both grow by one.
	/// </summary>
	static void Key(Level.Scene s, string key, GameObject value)
	{
		s.bibliotheque._keys = s.bibliotheque._keys.Append(key).ToArray();
		s.bibliotheque._objets = s.bibliotheque._objets.Append(value).ToArray();
	}

	static GameObject Prefab(string path, string tag, Action<GameObject> build)
	{
		// Names the object after the last path segment: Prefabs/Foes/LanceFleur gives LanceFleur,
		// and Missile, with no slash, gives LastIndexOf -1 + 1 = 0 and keeps the whole string.
		GameObject go = Obj(path.Substring(path.LastIndexOf('/') + 1), null, 0f, 0f, tag);
		build(go);
		Host.RegisterResource(path, go);
		return go;
	}

	static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

	static Animator Anim(Component c)
	{
		// Reads the Animator on the last Transform of the hierarchy, the Sprite or Visuel child
		// the builders add last.
		Transform[] t = c.GetComponentsInChildren<Transform>();
		return t[t.Length - 1].GetComponent<Animator>();
	}

	static GameController GC { get { return Level.current.gc; } }

	static GameObject Spear()
	{
		// The spear prefab is tagged Lance, which is how the tests count thrown spears.
		return Prefab("Prefabs/Foes/LanceFleur", "Lance", go => go.AddComponent<Rigidbody2D>());
	}

	// A walking enemy: a 1x1 body, the named children, a ground check under the feet, then the sprite (T[last]).
	static T Walker<T>(string name, float x, float y, int sens, float speed, params string[] children) where T : EnemyScript
	{
		GameObject go = Obj(name, null, x, y);
		// Rotation is frozen so collisions don't tip the body over.
		go.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
		Level.Box(go, 1f, 1f);
		go.AddComponent<SpriteRenderer>();
		foreach (string child in children) Obj(child, go, x, y);
		// The ground check sits 0.6 below the centre, just under the 1x1 box's bottom edge at y -
		// 0.5.
		GameObject check = Obj("GroundCheck", go, x, y - 0.6f);
		// Sprite is created after any named children and the ground check, so Anim finds it as the
		// last Transform.
		GameObject sprite = Obj("Sprite", go, x, y);
		sprite.AddComponent<SpriteRenderer>();
		sprite.AddComponent<Animator>();
		T e = go.AddComponent<T>();
		e.sens = sens;
		e.maxSpeed = speed;
		// These fields are set by reflection by name, so T must declare them as public instance
		// fields, or GetField returns null and SetValue throws; each mask is 1 << layer.
		typeof(T).GetField("whatIsGround").SetValue(e, (LayerMask)(1 << Level.GroundLayer));
		typeof(T).GetField("whatIsWall").SetValue(e, (LayerMask)(1 << Level.WallLayer));
		typeof(T).GetField("groundCheck").SetValue(e, check.transform);
		return e;
	}

	static GameObject Wall(Level.Scene s, float x)
	{
		return Level.Solid("Mur", s.level, x, 1f, 1f, 4f, Level.WallLayer);
	}

	[Fact]
	public void PatrolGuardWalksTurnsAtTheWallAndStandsTwoSecondsAfterFiveSecondsOfWalking()
	{
		GardeMobile g = null;
		// The guard starts at x 6 walking right at 2 toward the wall at 12.
		Load(s => { Wall(s, 12f); g = Walker<GardeMobile>("Garde", 6f, 0f, 1, 2f, "Bouche", "Body1", "Body2"); });
		Host.Run(3);
		Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
		Assert.Equal(2f, rb.velocity.x);
		Assert.True(Anim(g).GetBool("Depart"));
		// At the wall it turns: sens -1, then one step later scale x -1 and velocity -2.
		Assert.True(RunUntil(() => g.sens == -1, 200));
		Host.Step();
		Assert.Equal(-1f, g.transform.localScale.x);
		Assert.Equal(-2f, rb.velocity.x);
		// Depart goes off between 5 and 5.1 seconds of play; the guard then stands for just under
		// 2 seconds, still stopped at +1.9 and walking at +2.1.
		Assert.True(RunUntil(() => !Anim(g).GetBool("Depart"), 300));
		Assert.InRange(Time.time, 5f, 5.1f);
		Host.RunSeconds(1.9f);
		Assert.False(Anim(g).GetBool("Depart"));
		Assert.Equal(0f, rb.velocity.x);
		Host.RunSeconds(0.2f);
		Assert.True(Anim(g).GetBool("Depart"));
	}

	static GardeImmobile Sentinel(float x, float y, float aimY)
	{
		GameObject go = Obj("Sentinelle", null, x, y);
		GardeImmobile g = go.AddComponent<GardeImmobile>();
		// Both bases and both targets share one object each; the target is offset by aimY, one
		// unit below in the tests.
		g._base1 = g._base2 = Obj("Base", go, x, y);
		g._cible1 = g._cible2 = Obj("Cible", go, x, y + aimY);
		// With this _range the sweep test expects the turn to stop just past 30 degrees each way.
		g._range = 30f;
		g._forceLancer1 = 100f;
		g.whatIsvridniX = 1 << Level.HeroLayer;
		return g;
	}

	[Fact]
	public void SentinelSweepsThirtyDegreesEachWayAndThrowsAtTheHeroInItsRay()
	{
		// Registered before Load; after one step the sentinel has made exactly one Lance within
		// 0.1 of its own position, with z 5.
		Spear();
		GardeImmobile g = null;
		Load(s => g = Sentinel(0f, 4f, -1f));
		Host.Step();
		GameObject[] spears = Tagged("Lance");
		Assert.Single(spears);
		Assert.Equal(5f, spears[0].transform.position.z);
		Assert.True(Vector2.Distance(new Vector2(0f, 4f), spears[0].transform.position) < 0.1f);
		float z = g.transform.eulerAngles.z;
		// Nine steps with the angle unchanged: the sweep does not start at once.
		Host.Run(9);
		Assert.Equal(z, g.transform.eulerAngles.z);
		// The sweep passes 30 degrees but stops by 30.76, holds for 0.96 seconds, then swings
		// back.
		Assert.True(RunUntil(() => g.transform.eulerAngles.z > 30f, 300));
		z = g.transform.eulerAngles.z;
		Assert.InRange(z, 30f, 30.76f);
		Host.RunSeconds(0.96f);
		Assert.Equal(z, g.transform.eulerAngles.z);
		Host.Run(3);
		Assert.True(g.transform.eulerAngles.z < z);
		// eulerAngles.z is reported in [0, 360), so the far end of the return swing, -30 degrees,
		// reads as 329 to 330.
		Assert.True(RunUntil(() => g.transform.eulerAngles.z > 300f && g.transform.eulerAngles.z < 330f, 300));
		Assert.InRange(g.transform.eulerAngles.z, 329f, 330f);
	}

	[Fact]
	public void AHidingHeroIsShotByNeitherGuardUntilHeComesOut()
	{
		Spear();
		GardeMobile g = null;
		Level.Scene sc = Load(s =>
		{
			Sentinel(0f, 4f, -1f);
			g = Walker<GardeMobile>("Garde", 3f, 0f, -1, 2f, "Bouche", "Body1", "Body2");
			// This guard throws (_attack) with force 200, looks for the hero layer and walks left
			// from x 3.
			g._attack = true;
			g._forceLancer1 = 200f;
			g.whatIsvridniX = 1 << Level.HeroLayer;
		});
		// While the hero hides, five steps pass with no spear from either guard.
		sc.chara.SetHiding(true);
		Host.Run(5);
		Assert.Empty(Tagged("Lance"));
		sc.chara.SetHiding(false);
		Host.Step();
		// One step after he reappears both throw; the mobile guard's spear is the one right of x
		// 1, since the sentinel is at x 0.
		Assert.Equal(2, Tagged("Lance").Length);
		GameObject spear = Tagged("Lance").First(l => l.transform.position.x > 1f);
		// The spear starts 0.5 above the guard's centre, then has gravity 1 and moves left; the
		// guard halts while throwing and walks at -2 again after 0.3 seconds.
		Assert.Equal(g.transform.position.y + 0.5f, spear.transform.position.y, 3);
		Assert.True(Anim(g).GetBool("Attack"));
		Host.Step();
		Assert.Equal(1f, spear.GetComponent<Rigidbody2D>().gravityScale);
		Assert.True(spear.GetComponent<Rigidbody2D>().velocity.x < 0f);
		Assert.Equal(0f, g.GetComponent<Rigidbody2D>().velocity.x);
		Host.RunSeconds(0.3f);
		Assert.Equal(-2f, g.GetComponent<Rigidbody2D>().velocity.x);
	}

	[Fact]
	public void CythotekTurnsAtWallsRunsFasterOnAnEnemyAndTiltsAndTurnsWhenStuck()
	{
		CythotekScript a = null, b = null, c = null;
		Load(s =>
		{
			Wall(s, 9.5f);
			a = Walker<CythotekScript>("CythotekA", 6f, 0f, 1, 2f);
			// A's sprite is 1.2 wide; the test expects A to turn with its centre between 8 and
			// 8.6, short of the wall at 9.5.
			a.GetComponent<SpriteRenderer>().size = new Vector3(1.2f, 1f, 1f);
			c = Walker<CythotekScript>("CythotekC", 16f, 0f, 1, 0f);
			// C stands still (speed 0) on layer 12; B starts just above it at y 1.05, and B's
			// whatIsEnemy mask selects layer 12, so B runs at 4, twice its maxSpeed of 2.
			c.gameObject.layer = 12;
			b = Walker<CythotekScript>("CythotekB", 16f, 1.05f, 1, 2f);
			b.whatIsEnemy = 1 << 12;
		});
		Host.Run(3);
		Assert.Equal(2f, a.GetComponent<Rigidbody2D>().velocity.x);
		Assert.Equal(4f, b.GetComponent<Rigidbody2D>().velocity.x);
		Assert.True(RunUntil(() => a.sens == -1, 200));
		Assert.InRange(a.transform.position.x, 8f, 8.6f);
		// C, unable to move, tilts to 45 degrees and reverses around 2 seconds in, then is level
		// again two steps later.
		Assert.True(RunUntil(() => c.transform.eulerAngles.z == 45f, 200));
		Assert.InRange(Time.time, 2f, 2.1f);
		Assert.Equal(-1, c.sens);
		Host.Run(2);
		Assert.Equal(0f, c.transform.eulerAngles.z);
	}

	[Fact]
	public void CythotekStuckTimeStartsOverWhenItMovesAndHoldsDuringALevelTurn()
	{
		CythotekScript d = null;
		Load(s => d = Walker<CythotekScript>("CythotekD", 6f, 0f, 1, 0f));
		// Stopped 1.5 s, moving 0.5 s, stopped 1.5 s, then 2.5 s with rotationNow set: had the
		// stuck time grown during the turn it would pass the 2 s that tilted C, but D stays level
		// with sens 1.
		Host.RunSeconds(1.5f);
		d.Move(1, 2f);
		Host.RunSeconds(0.5f);
		d.Move(1, 0f);
		Host.RunSeconds(1.5f);
		GameController.rotationNow = true;
		Host.RunSeconds(2.5f);
		Assert.Equal(0f, d.transform.eulerAngles.z);
		Assert.Equal(1, d.sens);
	}

	// A Rouxbot: body tagged "Rouxbot", button on top, two lasers, T[4] a sprite, ground check, T[last] sprite.
	static RouxbotScript Rouxbot(float x, float y, int sens, float speed)
	{
		// With the root as T[0], the order gives Corps 1, Bouton 2, Laser 3, Ecran 4, Laser2 5,
		// GroundCheck 6 and Sprite 7.
		RouxbotScript r = Walker<RouxbotScript>("Rouxbot", x, y, sens, speed, "Corps", "Bouton", "Laser", "Ecran", "Laser2");
		Transform t = r.transform;
		t.Find("Corps").tag = "Rouxbot";
		Level.Box(t.Find("Corps").gameObject, 0.9f, 0.9f);
		// DestroyImmediate removes Walker's root box at once, so the Corps box takes its place as
		// the body.
		UnityEngine.Object.DestroyImmediate(r.GetComponent<BoxCollider2D>());
		GameObject button = t.Find("Bouton").gameObject;
		// The button starts 0.6 above the centre; pressed, it sits at local y 0.39.
		button.transform.position = new Vector3(x, y + 0.6f, 0f);
		Level.Box(button, 0.6f, 0.2f, true);
		button.AddComponent<ButtonRouxbotScript>();
		t.Find("Ecran").gameObject.AddComponent<SpriteRenderer>();
		r.laser1 = t.Find("Laser").gameObject;
		r.laser2 = t.Find("Laser2").gameObject;
		foreach (GameObject laser in new[] { r.laser1, r.laser2 })
		{
			// Lasers start with zero height; the pressed-Rouxbot test watches their y scale grow.
			laser.transform.localScale = new Vector3(5f, 0f, 1f);
			Level.Box(laser, 0f, 0f, true);
			laser.AddComponent<LaserRouxbotScript>();
		}
		return r;
	}

	[Fact]
	public void SpawnersWarnThenReleaseOneRouxbotEachEveryThreeSecondsUntilTheLevelEnds()
	{
		// The prefab is built with speed 0, yet each clone is expected to have maxSpeed 2.
		GameObject prefab = Rouxbot(0f, 0f, 1, 0f).gameObject;
		Host.RegisterResource("Prefabs/Foes/Rouxbot", prefab);
		Animator[] warn = new Animator[2];
		GameObject clones = null;
		Load(s =>
		{
			GameObject spawners = Obj("Spawners", null, 0f, 0f);
			for (int i = 0; i < 2; i++)
			{
				// Two spawners at x 10 and 15, y 0.5, each with the Animator whose Active flag is
				// its warning.
				GameObject sp = Obj("Spawner", spawners, 10f + 5f * i, 0.5f);
				warn[i] = sp.AddComponent<Animator>();
				sp.AddComponent<Spawner>();
			}
			clones = Obj("Clones", null, 0f, 0f);
			SpawnerEnemy e = Obj("SpawnerEnemy", null, 0f, 0f).AddComponent<SpawnerEnemy>();
			// With timerSpawn 3: warnings at about 2.3 s, two clones at 3 s, warnings off by 3.1
			// s, four clones at 6 s.
			e.timerSpawn = 3;
			e._parentClones = clones;
			Key(s, "spawners", spawners);
		});
		Assert.True(RunUntil(() => warn[0].GetBool("Active") && warn[1].GetBool("Active"), 200));
		Assert.InRange(Time.time, 2.3f, 2.36f);
		Assert.True(RunUntil(() => clones.transform.childCount == 2, 100));
		Assert.InRange(Time.time, 3f, 3.06f);
		foreach (Transform clone in clones.transform)
		{
			Assert.Equal("Rouxbot(Clone)", clone.name);
			Assert.Equal(2f, clone.GetComponent<RouxbotScript>().maxSpeed);
		}
		Assert.True(RunUntil(() => !warn[0].GetBool("Active"), 10));
		Assert.InRange(Time.time, 3.04f, 3.1f);
		Assert.True(RunUntil(() => clones.transform.childCount == 4, 200));
		Assert.InRange(Time.time, 6f, 6.06f);
		// With end set, no more clones appear over 4 seconds.
		GameController.end = true;
		Host.RunSeconds(4f);
		Assert.Equal(4, clones.transform.childCount);
	}

	[Fact]
	public void PressedRouxbotExplodesItsLaserSetsOffAnotherTheCountStartsTheCutsceneAndItIsRemoved()
	{
		RouxbotScript r1 = null, r2 = null;
		CountRouxbotScript count = null;
		GameObject cs = null;
		Level.Scene sc = Load(s =>
		{
			Wall(s, 14f);
			// R1 walks right at 2 toward the wall at 14, R2 stands at 20, and the count starts at
			// 2 with cs as the cutscene it starts.
			r1 = Rouxbot(10f, 0f, 1, 2f);
			r2 = Rouxbot(20f, 0f, 1, 0f);
			cs = Obj("CS", null, 0f, 0f);
			cs.SetActive(false);
			count = Obj("CountRouxbot", null, 0f, 0f).AddComponent<CountRouxbotScript>();
			count._startCS = cs;
			count._countdownRouxbot = 2;
		});
		Host.Run(3);
		Assert.True(Anim(r1).GetBool("Depart"));
		Assert.Equal(2f, r1.GetComponent<Rigidbody2D>().velocity.x);
		Assert.True(RunUntil(() => r1.sens == -1, 200));
		Assert.Equal(-1f, r1.transform.localScale.x);
		Host.Run(5);
		Vector3 p = r1.transform.position;
		Transform button = r1.transform.Find("Bouton");
		// The hero lands 1.2 above R1 and presses the button: Depart goes off and the button drops
		// to local y 0.39.
		MoveTo(sc.hero, p.x, p.y + 1.2f);
		float pressed = Time.time;
		Assert.False(Anim(r1).GetBool("Depart"));
		Assert.Equal(new Vector3(0f, 0.39f, 0f), button.localPosition);
		// R2 is placed 2 units behind R1 so that R1's laser can set it off.
		r2.transform.position = new Vector3(r1.transform.position.x - 2f, p.y, 0f);
		// R1's Rigidbody2D goes about 1 second after the press and the count drops to 1; the
		// button is gone a step later.
		Assert.True(RunUntil(() => r1.GetComponent<Rigidbody2D>() == null, 100));
		Assert.InRange(Time.time - pressed, 0.95f, 1.05f);
		Assert.Equal(1, count._countdownRouxbot);
		Assert.False(cs.activeSelf);
		Host.Step();
		Assert.True(button == null);
		float y = r1.laser1.transform.localScale.y;
		Host.Step();
		// The laser's y scale grows 0.05 a step, passes 0.5 and falls back to 0; by then R2 is
		// going to explode.
		Assert.Equal(y + 0.05f, r1.laser1.transform.localScale.y, 3);
		Assert.True(RunUntil(() => r1.laser1.transform.localScale.y > 0.5f, 30));
		Assert.True(RunUntil(() => r1.laser1.transform.localScale.y == 0f, 30));
		float gone = Time.time;
		Assert.True(r2.GetGoingToExplode());
		// R2's explosion takes the count to 0, which activates cs.
		Assert.True(RunUntil(() => cs.activeSelf, 100));
		Assert.Equal(0, count._countdownRouxbot);
		Assert.True(r2.GetComponent<Rigidbody2D>() == null);
		// Runs to 1.9 s after the laser vanished, when R1 still exists; by 2.1 s it is destroyed.
		Host.RunSeconds(gone + 1.9f - Time.time);
		Assert.True(r1.gameObject != null);
		Host.RunSeconds(0.2f);
		Assert.True(r1.gameObject == null);
	}

	static GhostScript Ghost(Level.Scene s, float x, float y, bool chase)
	{
		GameObject go = Obj("Fantome", null, x, y);
		// z is set to 1; the replayed positions below keep z 1.
		go.transform.position = new Vector3(x, y, 1f);
		Level.Box(go, 0.6f, 1.2f, true);
		GhostScript g = go.AddComponent<GhostScript>();
		g.player = s.hero.transform;
		// The replay test measures the ghost appearing 0.5 to 0.58 s after the hero moves,
		// matching _timeWait2.
		g._timeWait1 = 0f;
		g._timeWait2 = 0.5f;
		g._zoneExit = s.exit;
		g.whatIsGround = 1 << Level.GroundLayer;
		g.groundCheck = Obj("Pieds", go, x, y - 0.6f).transform;
		g.ceilingCheck = Obj("Tete", go, x, y + 0.6f).transform;
		g.wallCheck = Obj("Cote", go, x, y).transform;
		GameObject sprite = Obj("Sprite", go, x, y);
		// The sprite starts hidden; its being enabled marks the ghost's appearance.
		sprite.AddComponent<SpriteRenderer>().enabled = false;
		sprite.AddComponent<Animator>();
		GhostController c = Obj("GhostController", null, 0f, 0f).AddComponent<GhostController>();
		c._ghost = go;
		c._coursePoursuite = chase;
		return g;
	}

	[Fact]
	public void GhostReplaysTheHerosPathHalfASecondLateAndKillsHimWhenTheyMeet()
	{
		GhostScript g = null;
		Level.Scene sc = Load(s => { Wall(s, 8.5f); g = Ghost(s, -5f, 5f, false); });
		SpriteRenderer sprite = g.GetComponentInChildren<SpriteRenderer>();
		Host.Run(3);
		Host.Tap(KeyCode.RightArrow);
		float tap = Time.time;
		List<Vector3> path = new List<Vector3>();
		// Records the hero's position each step until the sprite shows.
		Assert.True(RunUntil(() => { path.Add(sc.hero.transform.position); return sprite.enabled; }, 40));
		Assert.InRange(Time.time - tap, 0.5f, 0.58f);
		// lag counts the recorded steps since the ghost's current x was the hero's; the test
		// expects 24 to 28, then checks for ten steps that the ghost sits exactly at the position
		// lag entries back, with z 1.
		int lag = path.Count - path.FindIndex(p => p.x == g.transform.position.x);
		Assert.InRange(lag, 24, 28);
		for (int i = 0; i < 10; i++)
		{
			Host.Step();
			path.Add(sc.hero.transform.position);
			Vector3 late = path[path.Count - lag];
			Assert.Equal(new Vector3(late.x, late.y, 1f), g.transform.position);
		}
		Assert.True(Anim(g).GetBool("Depart"));
		Assert.False(GC.getCharaIsDead());
		// After the hero turns back (speedDirection -1) the ghost reaches him: he dies and
		// end_failure plays.
		Assert.True(RunUntil(() => sc.chara.getSpeedDirection() == -1, 100));
		Assert.True(RunUntil(() => GC.getCharaIsDead(), 100));
		Assert.True(Playing("end_failure"));
	}

	[Fact]
	public void OnceTheLevelHasEndedTheGhostDriftsToTheExitAndNoLongerKills()
	{
		GhostScript g = null;
		// The chase ghost gets a target at (3, -0.1) as its exit.
		Level.Scene sc = Load(s => { g = Ghost(s, -3f, -0.1f, true); g._zoneExit = Obj("Cible", null, 3f, -0.1f); });
		Host.Step();
		// With end set, within 0.6 s the ghost shows and moves 0.05 a step (0.5 over ten steps)
		// until it is exactly at x 3, without killing the hero.
		GameController.end = true;
		Host.RunSeconds(0.6f);
		Assert.True(g.GetComponentInChildren<SpriteRenderer>().enabled);
		float x = g.transform.position.x;
		Host.Run(10);
		Assert.Equal(x + 0.5f, g.transform.position.x, 3);
		Assert.True(RunUntil(() => g.transform.position.x == 3f, 200));
		Assert.False(GC.getCharaIsDead());
	}

	[Fact]
	public void APlantFilesItselfByItsRotationAndKillsTheHeroRunningIntoIt()
	{
		GameObject row = null;
		PlantScript plant = null;
		Level.Scene sc = Load(s =>
		{
			GameObject obstacles = Obj("Obstacles", s.level, 0f, 0f);
			row = Obj("Rangee4", s.level, 0f, 0f);
			GameObject p = Obj("Plante", obstacles, 4f, 0f);
			// Placed under Obstacles with a 90-degree rotation; one step later the test expects it
			// under Rangee4 and tagged Plant4.
			p.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			Level.Box(p, 0.5f, 0.5f, true);
			plant = p.AddComponent<PlantScript>();
		});
		Host.Step();
		Assert.Same(row.transform, plant.transform.parent);
		Assert.Equal("Plant4", plant.tag);
		// The hero, tapped right, dies between x 3 and 4, at the plant at 4.
		Host.Tap(KeyCode.RightArrow);
		Assert.True(RunUntil(() => GC.getCharaIsDead(), 100));
		Assert.InRange(sc.hero.transform.position.x, 3f, 4f);
		Assert.True(Playing("end_failure"));
	}

	static ProjectileScript Projectile(float x, float y, Vector2 direction)
	{
		GameObject go = Obj("Projectile", null, x, y);
		go.AddComponent<Rigidbody2D>();
		Level.Box(go, 0.3f, 0.3f, true);
		ProjectileScript p = go.AddComponent<ProjectileScript>();
		// The direction is expected back unchanged as the projectile's velocity every step.
		p.direction = direction;
		return p;
	}

	[Fact]
	public void AProjectileFliesStraightAndKillsThePlayerItHits()
	{
		ProjectileScript p = null;
		// Starts at x -4 moving right at 3; it keeps velocity (3, 0), kills the player, and is
		// gone one step after end_failure plays.
		Load(s => p = Projectile(-4f, 0f, new Vector2(3f, 0f)));
		for (int i = 0; i < 5; i++)
		{
			Host.Step();
			Assert.Equal(new Vector2(3f, 0f), p.GetComponent<Rigidbody2D>().velocity);
		}
		Assert.True(RunUntil(() => GC.getCharaIsDead(), 100));
		Assert.True(Playing("end_failure"));
		Host.Step();
		Assert.True(p == null);
	}

	[Fact]
	public void AProjectileExpiresAfterFortySecondsButNotWhileTheLevelTurns()
	{
		ProjectileScript first = null, second = null;
		// first is made in the load callback and second one second later, so second is the
		// younger.
		Load(s => first = Projectile(-8f, 10f, new Vector2(1f, 0f)));
		Host.RunSeconds(1f);
		second = Projectile(-8f, 12f, new Vector2(1f, 0f));
		Host.RunSeconds(38.5f);
		// During the turn first's velocity stays 0 and it survives; after rotationNow clears,
		// second expires while first is still there, and first goes 0.2 s later, as its lifetime
		// did not run during the turn.
		GameController.rotationNow = true;
		first.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		Host.RunSeconds(1f);
		Assert.True(first != null);
		Assert.Equal(0f, first.GetComponent<Rigidbody2D>().velocity.x);
		GameController.rotationNow = false;
		Host.RunSeconds(1.4f);
		Assert.True(second == null);
		Assert.True(first != null);
		Host.RunSeconds(0.2f);
		Assert.True(first == null);
	}

	[Fact]
	public void TheMegamolonsBodyKillsTheHeroItWalksInto()
	{
		Load(s =>
		{
			// Walks left at 2 from x 4; the kill comes from the Corps box carrying BodyF1Script.
			MegamolonScript m = Walker<MegamolonScript>("Megamolon", 4f, 0f, -1, 2f, "Corps", "Couche");
			GameObject body = m.transform.Find("Corps").gameObject;
			Level.Box(body, 1.4f, 1.2f, true);
			body.AddComponent<BodyF1Script>();
		});
		Host.Run(3);
		// Nothing kills in the first three steps.
		Assert.False(GC.getCharaIsDead());
		Assert.True(RunUntil(() => GC.getCharaIsDead(), 100));
		Assert.True(Playing("end_failure"));
	}

	/// <summary>
	/// Shows at x + show and hides at x - show; b passes show -0.2, so its show point is 5.8 and
	/// its hide point 6.2.
	/// </summary>
	static FakeLanceNaqq Placeholder(GameObject parent, float x, float y, float angle, float show)
	{
		GameObject go = Obj("FakeLance", parent, x, y);
		go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		FakeLanceNaqq f = go.AddComponent<FakeLanceNaqq>();
		f._posShow = new Vector3(x + show, y, 0f);
		f._posHide = new Vector3(x - show, y, 0f);
		return f;
	}

	[Fact]
	public void NaqqPatternShowsItsLancesThenFiresThemAlongTheirRotationIntoWallsAndTheAncestor()
	{
		Prefab("Prefabs/Foes/BigLanceNaqq", "BigLance", go =>
		{
			go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			Level.Box(go, 0.2f, 0.2f, true);
			go.AddComponent<BigLanceNaqq>();
		});
		FakeLanceNaqq a = null, b = null;
		Load(s =>
		{
			GameObject lances = Obj("Lances", null, 0f, 0f);
			a = Placeholder(lances, -6f, 3f, 0f, 0.2f);
			b = Placeholder(lances, 6f, 6f, 180f, -0.2f);
			// One pattern with both placeholders at _speed 0.2; a wall tagged Walls sits at (-3,
			// 3) in a's row and the ancestor at (-4, 6) in b's.
			BigLanceNaqqController c = Obj("Controller", null, 0f, 0f).AddComponent<BigLanceNaqqController>();
			c._patterns = new[] { new BigLanceNaqqController.Pattern { _myArray = new[] { a.gameObject, b.gameObject }, _speed = 0.2f } };
			Obj("Mur", null, -3f, 3f, "Walls").AddComponent<BoxCollider2D>();
			GameObject ancetre = Obj("ancetre", null, -4f, 6f);
			ancetre.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			Level.Box(ancetre, 0.6f, 1.2f, true);
		});
		// a starts toward its show point at about 3 s, moving -6 to -5.98 on its first step.
		Assert.True(RunUntil(() => a.transform.localPosition.x != -6f, 250));
		Assert.InRange(Time.time, 3f, 3.06f);
		Assert.Equal(-5.98f, a.transform.localPosition.x, 3);
		// At about 4 s two BigLances appear at the show points, la at (-5.8, 3) facing 0 degrees
		// and lb at y 6 facing 180, while a is back at its hide point, -6.2.
		Assert.True(RunUntil(() => Tagged("BigLance").Length == 2, 100));
		Assert.InRange(Time.time, 4f, 4.06f);
		Transform la = Tagged("BigLance").First(l => l.transform.position.y == 3f).transform;
		Transform lb = Tagged("BigLance").First(l => l.transform.position.y == 6f).transform;
		Assert.Equal(new Vector3(-5.8f, 3f, 0f), la.position);
		Assert.Equal(180f, lb.eulerAngles.z, 3);
		Assert.Equal(new Vector3(-6.2f, 3f, 0f), a.transform.localPosition);
		Host.Run(2);
		// Each lance moves 0.2 per step along its rotation: two steps take la from -5.8 to -5.4
		// and lb from 5.8 to 5.4.
		Assert.Equal(-5.4f, la.position.x, 3);
		Assert.Equal(5.4f, lb.position.x, 3);
		Host.RunSeconds(0.5f);
		// Within 0.5 s a has started out again and la is destroyed at the wall; lb flies on and
		// getCharaIsDead turns true with lb between -4 and -3, at the ancestor's x.
		Assert.True(a.transform.localPosition.x > -6.2f);
		Assert.True(la == null);
		Assert.False(GC.getCharaIsDead());
		Assert.True(RunUntil(() => GC.getCharaIsDead(), 50));
		Assert.InRange(lb.position.x, -4f, -3f);
		Assert.True(Playing("end_failure"));
	}

	static NaqqScript Naqq(float x)
	{
		// Tagged Naqq, with Visuel last so Anim reads its Animator.
		GameObject go = Obj("Naqq", null, x, 3f, "Naqq");
		Obj("Visuel", go, x, 3f).AddComponent<Animator>();
		return go.AddComponent<NaqqScript>();
	}

	[Fact]
	public void AmbushedAncestorDrawsASpearFromEachLivingNaqqATenthOfASecondApart()
	{
		Spear();
		NaqqScript[] naqqs = null;
		GroupLance group = null;
		GameObject ancetre = null;
		Load(s =>
		{
			naqqs = new[] { Naqq(5f), Naqq(6f), Naqq(7f), Naqq(8f) };
			group = Obj("Groupe", null, 0f, 3f).AddComponent<GroupLance>();
			// The group's trigger is a PolygonCollider2D, expected to be removed once the ambush
			// fires.
			group.gameObject.AddComponent<PolygonCollider2D>().isTrigger = true;
			group._naqqs = naqqs.Select(n => n.gameObject).ToArray();
			group._forceLancer1 = group._forceLancer2 = 200f;
			ancetre = Obj("ancetre", null, -4f, 3f);
			ancetre.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			Level.Box(ancetre, 0.6f, 1.2f, true);
		});
		Host.Step();
		// After one step all four prepare to launch.
		Assert.All(naqqs, n => Assert.True(Anim(n).GetBool("PrepareLaunch")));
		// Naqq 1 is destroyed 0.6 s early; naqq 2's destruction starts in the same step the
		// ancestor enters.
		naqqs[1].StartCoroutine(naqqs[1].DestroyNaqq());
		Host.RunSeconds(0.6f);
		naqqs[2].StartCoroutine(naqqs[2].DestroyNaqq());
		// On entry the first spear comes from naqq 0 at once; the second, from naqq 3, is not
		// there at +0.2 s but is at +0.3 s, while naqq 2 is still preparing.
		MoveTo(ancetre, 0f, 3f, 1);
		Assert.Null(group.GetComponent<PolygonCollider2D>());
		Assert.Single(Tagged("Lance"));
		Assert.False(Anim(naqqs[0]).GetBool("PrepareLaunch"));
		Host.RunSeconds(0.2f);
		Assert.Single(Tagged("Lance"));
		Host.RunSeconds(0.1f);
		Assert.Equal(2, Tagged("Lance").Length);
		Assert.False(Anim(naqqs[3]).GetBool("PrepareLaunch"));
		Assert.True(Anim(naqqs[2]).GetBool("PrepareLaunch"));
	}

	[Fact]
	public void MissileSwitchFiresEveryLauncherOnceAndAStaleSwitchIsClearedAtStart()
	{
		GameObject missile = Prefab("Missile", "Missile", go =>
		{
			go.AddComponent<Rigidbody2D>().gravityScale = 0f;
			go.AddComponent<MissileStalagtiteScript>();
		});
		LauncherStalagtiteScript[] launchers = new LauncherStalagtiteScript[3];
		// A switch left on before Load is expected to be removed at start, so two steps in there
		// are no missiles and no missile key.
		SwitchController.TurnSwitch("missile", true);
		Load(s =>
		{
			GameObject root = Obj("Lanceurs", null, 0f, 0f);
			for (int i = 0; i < 3; i++)
			{
				GameObject l = Obj("Lanceur", root, 4f * i, 8f);
				Obj("Socle", l, 4f * i, 8.5f);
				Obj("Pointe", l, 4f * i, 7.5f);
				launchers[i] = l.AddComponent<LauncherStalagtiteScript>();
				launchers[i]._missile = missile;
				launchers[i].sens = i + 1;
			}
			Obj("Trigger", null, 0f, 0f).AddComponent<TriggerLaunchMissile>()._launchers = root;
		});
		Host.Run(2);
		Assert.Empty(Tagged("Missile"));
		Assert.False(SwitchController.interrupteurs.ContainsKey("missile"));
		// Turning it on fires one missile per launcher at its x (0, 4, 8) and y 8, with that
		// launcher's sens 1, 2, 3, and sets the switch back to false.
		SwitchController.TurnSwitch("missile", true);
		Host.Step();
		GameObject[] fired = Tagged("Missile");
		Assert.Equal(3, fired.Length);
		for (int i = 0; i < 3; i++)
		{
			MissileStalagtiteScript m = fired.Single(f => f.transform.position.x == 4f * i).GetComponent<MissileStalagtiteScript>();
			Assert.Equal(8f, m.transform.position.y);
			Assert.Equal(i + 1, m.GetSens());
		}
		Assert.False(SwitchController.interrupteurs["missile"]);
		// A step later there are still three: each launcher fired once.
		Host.Step();
		Assert.Equal(3, Tagged("Missile").Length);
	}
}
