// The start's scene kit: builds a level the way its scene would (the host's part), for the start and the tests.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Level
{
	/// <summary>
	/// Layer numbers used both as object layers and as bit positions in the hero's masks, e.g. 1
	/// &lt;&lt; GroundLayer is 256.
	/// </summary>
	public const int GroundLayer = 8, WallLayer = 9, CeilingLayer = 10, BreakableLayer = 11, HeroLayer = 13, MovingsLayer = 14;

	/// <summary>
	/// SoundObject gives each name here its own child with an AudioSource.
	/// </summary>
	public static readonly string[] Sounds = { "jump", "changeArrow", "dash", "running", "ceiling hang", "quit_ceiling", "end_failure", "end_success", "apparitionPortail", "rotation", "bulles" };
	public static readonly string[] Musics = { "Home_radio", "Level" };

	// What a built level holds, for the start and the tests.
	public class Scene
	{
		public GameObject level, gameController, hero, sound, camera, cinematic, exit, death, livings;
		public GameController gc;
		public CharacterControllerScript chara;
		public Bibliotheque bibliotheque;
	}

	/// <summary>
	/// Set as the first step of each Build, so Load and the report read the most recently built
	/// level.
	/// </summary>
	public static Scene current;

	/// <summary>
	/// Parents the object when a parent is given, then sets the world position (z 0), the tag when
	/// given, and the layer (0 by default).
	/// </summary>
	public static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, string tag = null, int layer = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, 0f);
		if (tag != null) go.tag = tag;
		go.layer = layer;
		return go;
	}

	/// <summary>
	/// The box is centred on the object; a trigger reports overlaps instead of blocking.
	/// </summary>
	public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		box.isTrigger = trigger;
		return box;
	}

	public static GameObject Solid(string name, GameObject parent, float x, float y, float w, float h, int layer)
	{
		GameObject go = Obj(name, parent, x, y, null, layer);
		Box(go, w, h);
		return go;
	}

	// The persistent services, as root objects; each keeps its first copy across scenes.
	public static void Services()
	{
		// Each service sits on its own root object, made before the sound, camera and level.
		Obj("DataControl").AddComponent<DataControl>();
		Obj("SoundControl").AddComponent<SoundControl>();
		Obj("CheckpointController").AddComponent<CheckpointController>();
		Obj("TryAgain").AddComponent<TryAgainScript>();
		Obj("InputManager").AddComponent<InputManager>();
		GameObject jauge = Obj("TransitionJauge");
		jauge.AddComponent<CanvasGroup>().alpha = 0f;
		jauge.AddComponent<TransitionJaugeScript>();
	}

	public static GameObject SoundObject()
	{
		GameObject sound = Obj("SoundScript");
		foreach (string name in Sounds)
		{
			AudioSource source = Obj(name, sound).AddComponent<AudioSource>();
			// A one-second mono clip: 44100 samples at 44100 Hz.
			source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
			// Only the running and ceiling-hang sounds loop.
			source.loop = name == "running" || name == "ceiling hang";
		}
		foreach (string name in Musics)
		{
			GameObject music = Obj(name, sound);
			// Music clips last sixty seconds: 44100 * 60 samples at 44100 Hz.
			music.AddComponent<AudioSource>().clip = AudioClip.Create(name, 44100 * 60, 1, 44100, false);
			music.AddComponent<SoundFile>();
		}
		sound.AddComponent<SoundScript>();
		return sound;
	}

	public static GameObject MainCamera()
	{
		GameObject cam = Obj("Main Camera", null, 0f, 0f, "MainCamera");
		// Pulled back to z -10 so the level at z 0 lies in front of it.
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		TransitionCamera transition = cam.AddComponent<TransitionCamera>();
		transition._myCGBlack = Obj("Noir", cam).AddComponent<CanvasGroup>();
		transition._myCGWhite = Obj("Blanc", cam).AddComponent<CanvasGroup>();
		// Only the white fade is made transparent; the black one keeps the CanvasGroup's default
		// alpha.
		transition._myCGWhite.alpha = 0f;
		cam.AddComponent<SmoothCamera2D>();
		cam.AddComponent<CameraShake>();
		cam.AddComponent<CameraZoom>();
		return cam;
	}

	// The hero "vridniX": the children its scripts index. T[1] mouth, GetChild(1) ground check,
	// T[7] the light put out by Escape, T[last-2] body1, T[last-1] body2, T[last] the body's Animator.
	// Its first collider is 0.4 wide: the in-air wall rays start at 0.4 of that width from the centre.
	public static GameObject Hero(float x, float y, GameObject parent = null)
	{
		GameObject hero = Obj("vridniX", parent, x, y, "Player", HeroLayer);
		Rigidbody2D body = hero.AddComponent<Rigidbody2D>();
		body.constraints = RigidbodyConstraints2D.FreezeRotation;
		Box(hero, 0.4f, 1.2f);
		Box(hero, 0.6f, 1.2f, true);
		// Children are made in the order the index comment relies on: Bouche [1], GroundCheck [2],
		// CrushDetect [3], Yeux [4], WallColliders [5], ParticleInvincible [6], Lumiere [7], then
		// Body1, Body2 and the visual; a child added in between shifts every index.
		Obj("Bouche", hero, x, y + 0.2f).AddComponent<Animator>();
		Obj("GroundCheck", hero, x, y - 0.62f);
		GameObject crush = Obj("CrushDetect", hero, x, y - 0.5f);
		// Crushing is only checked against the moving-objects layer.
		crush.AddComponent<CrushDetect>().movingLayers = 1 << MovingsLayer;
		Obj("Yeux", hero, x, y + 0.3f);
		GameObject walls = Obj("WallColliders", hero, x, y);
		Box(walls, 0.7f, 1f, true);
		walls.AddComponent<WallColliders>();
		Obj("ParticleInvincible", hero, x, y).AddComponent<ParticleSystem>();
		Obj("Lumiere", hero, x, y).AddComponent<Light>();
		Box(Obj("Body1", hero, x, y), 0.6f, 1.2f, true);
		Obj("Body2", hero, x, y).AddComponent<Animator>();
		GameObject visuel = Obj("VisuelvridniX", hero, x, y);
		visuel.AddComponent<SpriteRenderer>();
		visuel.AddComponent<Animator>();

		CharacterControllerScript chara = hero.AddComponent<CharacterControllerScript>();
		chara.controlOK = true;
		chara.groundRadius = 0.1f;
		// Ground is solid ground or breakable blocks, (1 << 8) | (1 << 11) = 2304, while
		// whatIsSolDur and whatIsBreakable keep the two apart.
		chara.whatIsGround = (1 << GroundLayer) | (1 << BreakableLayer);
		chara.whatIsSolDur = 1 << GroundLayer;
		chara.whatIsBreakable = 1 << BreakableLayer;
		chara.whatIsCeiling = 1 << CeilingLayer;
		chara.whatIsMovings = 1 << MovingsLayer;
		chara.whatIsWall = 1 << WallLayer;
		chara.lengthRay = 0.3f;
		chara.yRayCeil = 0.5f;
		chara.lengthRayCeil = 0.3f;
		chara.waitEnd = 0.5f;
		// Indices 6 and 7 are ParticleInvincible and Lumiere, given the child order above.
		chara._particleInvincible = hero.GetComponentsInChildren<Transform>()[6].gameObject;
		chara._bigLight = hero.GetComponentsInChildren<Transform>()[7].gameObject;
		chara.prefabBackdash = Ghosts("Fantome");
		chara.prefabBackdashInv = Ghosts("FantomeInv");
		return hero;
	}

	/// <summary>
	/// Makes five objects name0 to name4, each with a sprite, and registers each as a resource
	/// under Prefabs/Character/ so a load of that path finds it.
	/// </summary>
	static GameObject[] Ghosts(string name)
	{
		GameObject[] ghosts = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			ghosts[i] = Obj(name + i);
			ghosts[i].AddComponent<SpriteRenderer>();
			Host.RegisterResource("Prefabs/Character/" + name + i, ghosts[i]);
		}
		return ghosts;
	}

	// One level: ground from x -8 to 30 with a pit at x -12..-8 whose bottom kills, a wall at the
	// left end and the exit at x 24. The hero starts at (0, 0) facing right.
	public static Scene Build(int numMonde = 1, int numLevel = 2, Action<Scene> extra = null)
	{
		Scene s = new Scene();
		current = s;
		Services();
		s.sound = SoundObject();
		s.camera = MainCamera();
		s.level = Obj("Level");
		// Ground 38 wide centred at x 11 spans -8..30; the left ground spans -20..-12, leaving the
		// pit at -12..-8; both tops sit at y -0.5.
		Solid("Sol", s.level, 11f, -1f, 38f, 1f, GroundLayer);
		Solid("SolGauche", s.level, -16f, -1f, 8f, 1f, GroundLayer);
		// The wall covers x -21..-20 and y -1..7.
		Solid("Mur", s.level, -20.5f, 3f, 1f, 8f, WallLayer);
		s.death = Obj("Vide", s.level, -10f, -6f);
		// The kill trigger spans x -13..-7 and y -7..-5, below the pit.
		Box(s.death, 6f, 2f, true);
		s.death.AddComponent<DeathCharacter>();
		s.exit = Obj("Sortie", s.level, 24f, 0.2f, "Zone_Exit");
		Box(s.exit, 1f, 1.6f, true);
		Obj("Portail", s.exit, 24f, 0.2f).AddComponent<SpriteRenderer>();
		s.exit.AddComponent<ExitController>();
		s.livings = Obj("Livings", null, 0f, 0f, "Livings");
		s.hero = Hero(0f, -0.1f, s.livings);
		s.chara = s.hero.GetComponent<CharacterControllerScript>();
		s.cinematic = Obj("cinematicScripts");
		GameObject portal = Obj("Portail");
		portal.AddComponent<SpriteRenderer>();
		Host.RegisterResource("Prefabs/Interactive Objects/new sortie", portal);

		s.gameController = Obj("GameController", null, 0f, 0f, "GameController");
		s.gc = s.gameController.AddComponent<GameController>();
		s.gc.numMonde = numMonde;
		s.gc.numLevel = numLevel;
		s.gc._spawnPoint = Obj("SpawnPoint", null, 0f, 0f);
		s.gc._dialogvridniX = new GameObject[0];
		s.bibliotheque = s.gameController.AddComponent<Bibliotheque>();
		// Parallel arrays: each key names the object at the same index.
		s.bibliotheque._keys = new[] { "character", "gameController", "soundScript", "level", "cinematicScripts" };
		s.bibliotheque._objets = new[] { s.hero, s.gameController, s.sound, s.level, s.cinematic };
		s.bibliotheque._keysTab = new[] { "blocs" };
		// A null parent makes the blocs list empty.
		s.bibliotheque._parentsTab = new GameObject[] { null };
		// The hook runs last, so it can change anything Build has set before the scene is
		// returned.
		if (extra != null) extra(s);
		return s;
	}

	// Registers the level under its name, the next one and the bedroom, loads it and returns it.
	public static Scene Load(string name, int numMonde = 1, int numLevel = 2, Action<Scene> extra = null)
	{
		// The scene's build discards Build's return; the level comes back through current.
		Action build = () => Build(numMonde, numLevel, extra);
		Host.RegisterScene(name, build);
		// The next level is also registered, e.g. level1_2 makes level1_3 with numLevel 3, and the
		// bedroom rebuilds the same level, so a scene change by either name finds something to
		// build.
		Host.RegisterScene("level" + numMonde + "_" + (numLevel + 1), () => Build(numMonde, numLevel + 1, extra));
		Host.RegisterScene("chambre", () => Build(numMonde, numLevel, extra));
		Host.LoadScene(name);
		// The Scene set by the most recent Build.
		return current;
	}
}
