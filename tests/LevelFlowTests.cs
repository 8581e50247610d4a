/*
 * Drives whole levels built by Level.Load frame by frame through Host and checks how a level
 * starts, ends, reloads or hands over to the next scene, and how each kind of trigger zone acts on
 * the hero and other bodies. xUnit makes a new instance for each test, so the Kit constructor
 * resets the engine and static game state, and s, loads and rotation start empty every time. Open
 * records each loaded scene name in loads, builds the scene, then runs frames. Zone, Touch, Crush
 * and OpenTurning create the objects under test. Each test then advances time with Step, Run,
 * RunSeconds or RunUntil and asserts on components, static flags and the active scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelFlowTests : Kit
{
	/// <summary>
	/// Scene from the latest Open. A test that opens again replaces it, so Rb, Touch and Crush then
	/// act on the newer scene.
	/// </summary>
	Level.Scene s;
	/// <summary>
	/// Every scene name Host reports as loaded, in order, filled by the handler that Open adds. The
	/// death tests compare it to prove whether a reload happened.
	/// </summary>
	readonly List<string> loads = new List<string>();
	/// <summary>
	/// Looked up on each use, so it follows s after a second Open or after the hero is replaced.
	/// </summary>
	Rigidbody2D Rb { get { return s.hero.GetComponent<Rigidbody2D>(); } }
	/// <summary>
	/// Name of the active scene. Tests poll it to see when a level change has happened.
	/// </summary>
	static string Active { get { return SceneManager.GetActiveScene().name; } }
	static TransitionJaugeScript Jauge { get { return TransitionJaugeScript.instance; } }

	/// <summary>
	/// The defaults open level1_2 of world 1 as level 2 and run 50 frames. extra goes to Level.Load
	/// with the scene so objects can be added before any frame runs. frames 0 lets a test change
	/// state before the first Step.
	/// </summary>
	void Open(string name = "level1_2", int monde = 1, Action<Level.Scene> extra = null, int frames = 50, int level = 2)
	{
		// Subscribed before Load so the load of this very scene is recorded as the first entry of
		// loads.
		Host.SceneLoaded += n => loads.Add(n);
		s = Level.Load(name, monde, level, extra);
		Host.Run(frames);
	}

	/// <summary>
	/// Builds an object named after T at (x, y) with an optional tag, gives it a w×h trigger box,
	/// then adds T.
	/// </summary>
	static GameObject Zone<T>(float x, float y, float w = 1f, float h = 1f, string tag = null) where T : MonoBehaviour
	{
		// Using the type name as the object name makes each zone easy to tell apart.
		GameObject zone = Level.Obj(typeof(T).Name, null, x, y, tag);
		Level.Box(zone, w, h, true);
		zone.AddComponent<T>();
		return zone;
	}

	// Moves a zone onto the hero so the physics sends its trigger messages.
	void Touch(GameObject zone, int frames = 1)
	{
		// Only x and y are copied from the hero. The zone keeps its own z, and frames defaults to
		// one physics step.
		MoveTo(zone, s.hero.transform.position.x, s.hero.transform.position.y, frames);
	}

	/// <summary>
	/// Index 0 of GetComponentsInChildren is the hero itself. Index 3 is the child the crush test
	/// reads CrushDetect from. A 0.6×0.6 solid on the movings layer is put 0.8 units right of that
	/// child, and one Step lets the physics report it.
	/// </summary>
	void Crush()
	{
		Vector3 p = s.hero.GetComponentsInChildren<Transform>()[3].position;
		Level.Solid("Presse", null, p.x + 0.8f, p.y, 0.6f, 0.6f, Level.MovingsLayer);
		Host.Step();
	}

	// ---- level start ----

	[Fact]
	public void LevelStartSavesTheLevelAppliesTheLanguageAndRevealsTheGauge()
	{
		// Writes a language file for the code "xx" under Languages next to the test binaries. The
		// finally block deletes it and switches back to "fr" so later tests see the usual
		// language.
		string lang = Path.Combine(AppContext.BaseDirectory, "Languages", "xx.txt");
		File.WriteAllText(lang, "cle=valeur");
		try
		{
			// All three static flags are set first so the test can see that level start clears
			// them.
			GameController.end = GameController.rotationNow = GameController.echap = true;
			// With frames 0 the language code is set before the first Step, which is when the
			// level start is checked.
			Open(frames: 0);
			DataControl.control.languageCode = "xx";
			Host.Step();
			Assert.Equal("level1_2", DataControl.control.nomLevel);
			// Kit deletes save.json before each test, so finding nomLevel in it proves the level
			// start wrote the save.
			Assert.Contains("\"nomLevel\":\"level1_2\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json")));
			Assert.Equal("xx", LanguageManager.Instance.LoadedLanguage);
			Assert.False(GameController.end || GameController.rotationNow || GameController.echap);
			Assert.True(Jauge.GetGoFadeIn());
			// After one frame the gauge fade-in has begun, so its alpha has left 1 but is still
			// above 0.9. Within 0.8 s it reaches 0.
			Assert.InRange(Jauge._jauge.alpha, 0.9f, 0.99f);
			Host.RunSeconds(0.8f);
			Assert.False(Jauge.GetGoFadeIn());
			Assert.Equal(0f, Jauge._jauge.alpha);
		}
		finally
		{
			File.Delete(lang);
			LanguageManager.Instance.ChangeLanguage("fr");
		}
	}

	[Fact]
	public void WorldFourStartsWithACameraFadeAndStoryScenesSetThePhaseAndDebugKeysQuit()
	{
		// After 25 frames a world 4 level shows no gauge fade-in. Its camera black canvas is at
		// 0.5, halfway through a camera fade.
		Open("level4_2", 4, frames: 25);
		Assert.False(Jauge.GetGoFadeIn());
		Assert.Equal(0.5f, s.camera.GetComponent<TransitionCamera>()._myCGBlack.alpha, 2);
		// Loading the story scene chambre_trogoglux sets phase 1. Loading level1_5 as world 1
		// level 5 sets phase 2.
		Level.Load("chambre_trogoglux");
		Host.Step();
		Assert.Equal(1, DataControl.control.phase);
		Level.Load("level1_5", 1, 5);
		Host.Step();
		Assert.Equal(2, DataControl.control.phase);

		// startDemo is registered as an empty scene so the held LeftShift+Z+Return chord has a
		// scene to load.
		Host.RegisterScene("startDemo", () => { });
		SoundScript.instance.LaunchMusic("Level", 0f);
		Host.Press(KeyCode.LeftShift);
		Host.Press(KeyCode.Z);
		Host.Press(KeyCode.Return);
		Host.Step();
		Assert.Equal("startDemo", Active);
	}

	[Fact]
	public void CheckpointSpawnPointsPlaceTheHeroAndTheCamera()
	{
		// Two spawn points for checkpoint 2, one for the hero and one for the camera with zoom 6,
		// both at (10, 3). A third, left at its default number, sits at (20, 3) and must not move
		// the hero.
		Open(extra: x =>
		{
			SpawnPoint hero = Level.Obj("Spawn2", null, 10f, 3f).AddComponent<SpawnPoint>();
			hero._cible = x.hero;
			hero._numCheckpoint = 2;
			SpawnPoint cam = Level.Obj("SpawnCam", null, 10f, 3f).AddComponent<SpawnPoint>();
			cam._cible = x.camera;
			cam._numCheckpoint = 2;
			cam._isCam = true;
			cam._zoom = 6f;
			SpawnPoint other = Level.Obj("Spawn1", null, 20f, 3f).AddComponent<SpawnPoint>();
			other._cible = x.hero;
		}, frames: 0);
		// Set before the first Step, so the spawn points see checkpoint 2 when the level starts.
		CheckpointController.checkpointControl._checkpoint = true;
		CheckpointController.checkpointControl._numCheckpoint = 2;
		Host.Step();
		Assert.Equal(10f, s.hero.transform.position.x, 3);
		Assert.Equal(3f, s.hero.transform.position.y, 2);
		Assert.Equal(6f, s.camera.GetComponent<Camera>().orthographicSize);
		Assert.False(s.camera.GetComponent<SmoothCamera2D>().activeScroll);
		// The camera takes the spawn x and y but keeps z at -10, and its scrolling is turned off.
		Assert.Equal(new Vector3(10f, 3f, -10f), s.camera.transform.position);
	}

	// ---- death ----

	[Fact]
	public void HeroFallingIntoTheVoidDiesAndTheLevelReloadsWithAQuickFade()
	{
		Open();
		int deaths = DataControl.control.nbDeath;
		// One frame at (-10, -6) is enough for the fall to count as a death. It ends with type 1,
		// the same type a crush gives later.
		MoveTo(s.hero, -10f, -6f, 1);
		Assert.True(Playing("end_failure"));
		Assert.True(s.gc.getCharaIsDead());
		Assert.True(GameController.end);
		Assert.Equal(1, s.gc.GetTypeEnd());
		Assert.True(TryAgainScript.instance.alreadyDead);
		Assert.Equal(deaths + 1, DataControl.control.nbDeath);
		Host.Step();
		// One frame after death the hero has lost all its 2D colliders.
		Assert.Empty(s.hero.GetComponents<Collider2D>());
		Assert.True(s.chara.anim.GetBool("Mort"));
		// The reload falls between 0.2 s and 0.3 s after the death: Level.current is still s at
		// 0.2 s and a new scene 0.1 s later.
		Host.RunSeconds(0.2f);
		Assert.Same(s, Level.current);
		Host.RunSeconds(0.1f);
		Assert.NotSame(s, Level.current);
		// The first entry is the initial load and the second the reload of the same level.
		Assert.Equal(new[] { "level1_2", "level1_2" }, loads);
		Host.Step();
		// The reloaded level uses no gauge fade-in. Its camera black canvas is already clear
		// within 5 frames.
		Assert.False(Jauge.GetGoFadeIn());
		Host.Run(5);
		Assert.Equal(0f, Level.current.camera.GetComponent<TransitionCamera>()._myCGBlack.alpha);
	}

	[Fact]
	public void CrushDetectKillsUnderMovingsAndFallingCratesAndPushesSlowCrates()
	{
		Transform crush = null;
		Open(extra: x =>
		{
			// This child carries CrushDetect. It is limited to layer 20 and given a trigger circle
			// so it can notice crates.
			crush = x.hero.GetComponentsInChildren<Transform>()[3];
			crush.GetComponent<CrushDetect>().caisseLayers = 1 << 20;
			crush.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		});
		// Builds a 1×1 trigger crate on layer 20, matching caisseLayers, offset (dx, dy) from the
		// crush child. It has no gravity and a vertical velocity vy.
		Func<float, float, float, GameObject> crate = (dx, dy, vy) =>
		{
			GameObject c = Level.Obj("Caisse", null, crush.position.x + dx, crush.position.y + dy, null, 20);
			Level.Box(c, 1f, 1f, true);
			Rigidbody2D rb = c.AddComponent<Rigidbody2D>();
			rb.gravityScale = 0f;
			rb.velocity = new Vector2(0f, vy);
			return c;
		};
		// A still crate 0.6 to the side is flung up and right (vx > 30, vy > 20) and the hero
		// lives.
		GameObject slow = crate(0.6f, 0f, 0f);
		Host.Run(2);
		Assert.True(slow.GetComponent<Rigidbody2D>().velocity.x > 30f && slow.GetComponent<Rigidbody2D>().velocity.y > 20f);
		Assert.False(s.gc.getCharaIsDead());

		// A crate 0.55 above moving down at 3 units/s kills the hero.
		crate(0f, 0.55f, -3f);
		Host.Run(2);
		Assert.True(s.gc.getCharaIsDead());
		Assert.True(Playing("end_failure"));

		// A fresh scene checks the moving solid from Crush, which also ends with type 1.
		Open();
		Crush();
		Assert.True(s.gc.getCharaIsDead());
		Assert.Equal(1, s.gc.GetTypeEnd());
	}

	[Fact]
	public void FakeDeathRespawnsANewHeroThatCanFinishTheLevel()
	{
		DialogManager dialog = null;
		Open(extra: x =>
		{
			// Fake death respawns at (5, 2). The registered vridniX prefab is a spare hero, and
			// the dialog's only speaker is the old hero, so the test can see that reference
			// replaced.
			x.gc._fakeDeath = true;
			x.gc._spawnPoint.transform.position = new Vector3(5f, 2f, 0f);
			Host.RegisterResource("Prefabs/Character/vridniX", Level.Hero(0f, 0f));
			dialog = Level.Obj("Dialogue").AddComponent<DialogManager>();
			dialog._noms = new[] { "vridniX" };
			dialog._speakers = new[] { x.hero };
			x.gc._dialogvridniX = new[] { dialog.gameObject };
		});
		MoveTo(s.hero, -10f, -6f, 1);
		Assert.True(GameController.end);
		Assert.False(s.camera.GetComponent<SmoothCamera2D>().activeScroll);
		GameObject hero = null;
		// Up to 30 frames are allowed for a new object named vridniX to appear and the old hero to
		// be destroyed. The lambda stores the find result in hero.
		Assert.True(RunUntil(() => (hero = GameObject.Find("vridniX")) != null && s.hero == null, 30));
		Assert.Equal(s.livings.transform, hero.transform.parent);
		Assert.Equal(new Vector3(5f, 2f, 0f), hero.transform.position);
		// The camera jumps to the spawn with z -10, and scrolling resumes with the new hero as
		// target.
		Assert.Equal(new Vector3(5f, 2f, -10f), s.camera.transform.position);
		Assert.True(s.camera.GetComponent<SmoothCamera2D>().activeScroll);
		Assert.Equal(hero.transform, s.camera.GetComponent<SmoothCamera2D>().target);
		Assert.Same(hero, dialog._speakers[0]);
		// The new hero also replaces the old one under the "character" key of the library and as
		// the dialog speaker, and both death flags are cleared.
		Assert.Same(hero, Bibliotheque.bibliotheque["character"]);
		Assert.False(s.gc.getCharaIsDead());
		Assert.False(GameController.end);

		// After a few frames the respawned hero can still reach the exit near x 23.5, end the
		// level with type 2 and load level1_3.
		Host.Run(10);
		MoveTo(hero, 23.5f, 0.2f, 1);
		Assert.Equal(2, s.gc.GetTypeEnd());
		Host.Step();
		Assert.True(hero.GetComponent<CharacterControllerScript>().getIsEnded());
		Assert.True(RunUntil(() => Active == "level1_3", 100));
	}

	// ---- exit ----

	[Fact]
	public void HeroEnteringTheExitShrinksIntoItAndTheNextLevelLoads()
	{
		Open();
		// A short waitEnd makes the exit sequence start within a few frames.
		s.chara.waitEnd = 0.02f;
		MoveTo(s.hero, 23.5f, 0.1f, 1);
		Assert.True(Playing("end_success"));
		Assert.Equal(2, s.gc.GetTypeEnd());
		Host.Step();
		// One frame after the exit, the hero's animator gets scenario -10 and expression 5.
		Assert.Equal(-10, s.chara.anim.GetInteger("NumAnimScenario"));
		Assert.Equal(5, s.chara.anim.GetInteger("Expression"));
		Assert.True(RunUntil(() => Jauge.GetGoFadeOut(), 30));
		// By the time the gauge fades out, the hero has shrunk to 0.7–0.85 and been drawn right to
		// x 23.6–24, into the exit.
		Assert.InRange(s.hero.transform.localScale.x, 0.7f, 0.85f);
		Assert.InRange(s.hero.transform.position.x, 23.6f, 24f);
		// The hero is destroyed while level1_2 is still active. Only after that does level1_3
		// become active.
		Assert.True(RunUntil(() => s.hero == null, 40));
		Assert.Equal("level1_2", Active);
		Assert.True(RunUntil(() => Active == "level1_3", 40));
		Host.Step();
		Assert.True(Jauge.GetGoFadeIn());
		Host.RunSeconds(0.8f);
		Assert.Equal(0f, Jauge._jauge.alpha);
	}

	[Fact]
	public void ALevelThatRevealsItselfWithTheCameraIsNotLeftUnderTheCurtain()
	{
		// level4_1 is built as world 4 level 1 so nameNextlevel in level3_5 can lead there.
		Host.RegisterScene("level4_1", () => Level.Build(4, 1));
		Open("level3_5", 3, x => x.gc.nameNextlevel = "level4_1", level: 5);
		MoveTo(s.hero, 23.5f, 0.1f, 1);
		Assert.True(RunUntil(() => Active == "level4_1", 100));
		Host.Step();
		TransitionCamera fade = Level.current.camera.GetComponent<TransitionCamera>();
		Assert.Equal(0f, Jauge._jauge.alpha);
		// One frame in, the camera black canvas covers the world 4 level (0.9–1) while the gauge
		// is already 0. After 1.2 s both are 0, so nothing is left covering the level.
		Assert.InRange(fade._myCGBlack.alpha, 0.9f, 1f);
		Host.RunSeconds(1.2f);
		Assert.Equal(0f, fade._myCGBlack.alpha);
		Assert.Equal(0f, Jauge._jauge.alpha);
	}

	[Fact]
	public void WorldFourFlashbackAndBedroomExitsGoToTheirOwnLevels()
	{
		Open("level4_2", 4);
		MoveTo(s.hero, 23.5f, 0.1f, 1);
		// A world 4 exit uses no gauge fade-out. After 0.6 s the camera canvas is only 0.01–0.2
		// dark, and level4_3 follows within 55 frames.
		Host.RunSeconds(0.6f);
		Assert.False(Jauge.GetGoFadeOut());
		Assert.InRange(s.camera.GetComponent<TransitionCamera>()._myCGBlack.alpha, 0.01f, 0.2f);
		Assert.True(RunUntil(() => Active == "level4_3", 55));

		Host.RegisterScene("level1fb_3", () => { });
		// A flashback hero made by Kit.Flashback leaves through the same exit to level1fb_3,
		// registered empty.
		Open(extra: x => Flashback(x));
		MoveTo(s.hero, 23.5f, 0.1f, 1);
		Assert.True(RunUntil(() => Active == "level1fb_3", 100));
		Host.Run(2);

		Host.RegisterScene("level1_7", () => Level.Build());
		Open("chambre");
		// From the bedroom the exit leads to the level stored in nomLevel. It starts the music
		// named by nameMusicChambre.
		DataControl.control.nomLevel = "level1_7";
		SoundControl.control.nameMusicChambre = "Level";
		MoveTo(s.hero, 23.5f, 0.1f, 1);
		Assert.True(SoundScript.instance.GetIsPlaying("Level"));
		Assert.True(RunUntil(() => Active == "level1_7", 100));
	}

	[Fact]
	public void VennIsSuckedIntoTheExitAndDestroyed()
	{
		Open();
		// Venn is an object with a box, a rigidbody and a child animator. It is dropped onto the
		// exit from (30, 5).
		GameObject venn = Level.Obj("Venn", null, 30f, 5f);
		Level.Box(venn, 0.5f, 0.5f);
		venn.AddComponent<Rigidbody2D>();
		Animator anim = Level.Obj("Visuel", venn).AddComponent<Animator>();
		MoveTo(venn, 24f, 0.2f, 1);
		Assert.True(Playing("end_success"));
		Assert.Equal(1, anim.GetInteger("NumAnimScenario"));
		// Venn plays the success sound and gets scenario 1, but the end type stays -1, so the
		// level does not end. It shrinks to 0.3–0.9 within 0.5 s and is destroyed within 80
		// frames.
		Assert.Equal(-1, s.gc.GetTypeEnd());
		Host.RunSeconds(0.5f);
		Assert.InRange(venn.transform.localScale.x, 0.3f, 0.9f);
		Assert.True(RunUntil(() => venn == null, 80));
	}

	[Fact]
	public void ABlockedExitOpensOnlyWhenItsTargetsAreDown()
	{
		Open(extra: x =>
		{
			// The exit starts blocked and needs two targets down.
			ExitController exit = x.exit.GetComponent<ExitController>();
			exit.exitBlocked = true;
			exit.numberTarget = 2;
		});
		ExitController exitCtl = s.exit.GetComponent<ExitController>();
		MoveTo(s.hero, 23.5f, 0.1f);
		Assert.Equal(-1, s.gc.GetTypeEnd());
		// The hero steps back to x 20 so its return gives a fresh enter message.
		MoveTo(s.hero, 20f, 0.1f);
		exitCtl.DecreaseTarget();
		// The first DecreaseTarget leaves the exit blocked. The second opens it and hides the
		// sprite on the exit's first child, after which the hero's entry ends the level with type
		// 2.
		Assert.True(exitCtl.exitBlocked);
		exitCtl.DecreaseTarget();
		Assert.False(exitCtl.exitBlocked);
		Assert.False(s.exit.GetComponentsInChildren<Transform>()[1].GetComponent<SpriteRenderer>().enabled);
		MoveTo(s.hero, 23.5f, 0.1f);
		Assert.Equal(2, s.gc.GetTypeEnd());
	}

	// ---- Escape ----

	[Fact]
	public void EscapeOpensAPortalOnTheHeroAndReturnsToTheBedroom()
	{
		Open();
		// Level music and the running sound are started so the test can see Escape replace the one
		// and stop the other.
		SoundScript.instance.LaunchMusic("Level", 0f);
		SoundScript.instance.PlaySound("running");
		Host.Tap(KeyCode.Escape);
		Host.Step();
		// Escape takes the Zone_Exit tag off the level exit and creates "new sortie" with that
		// tag, 5 units in front of the hero on z.
		Assert.Equal("Untagged", s.exit.tag);
		GameObject portal = GameObject.Find("new sortie");
		Assert.Equal("Zone_Exit", portal.tag);
		Assert.Equal(s.hero.transform.position + new Vector3(0f, 0f, 5f), portal.transform.position);
		Assert.True(Playing("apparitionPortail"));
		Assert.True(SoundScript.instance.GetIsPlaying("Home_radio"));
		Assert.False(Playing("running"));
		// The hero's eighth transform, counted with inactive ones, is switched off, and its
		// gravity is set to 0.
		Assert.False(s.hero.GetComponentsInChildren<Transform>(true)[7].gameObject.activeSelf);
		Assert.Equal(0f, Rb.gravityScale);
		Assert.True(GameController.echap);
		// At 0.9 s the hero is already shrinking but the gauge is not yet fading out. By 1.1 s it
		// is, and the level music has stopped.
		Host.RunSeconds(0.9f);
		Assert.False(Jauge.GetGoFadeOut());
		Assert.True(s.hero.transform.localScale.x < 1f);
		Host.RunSeconds(0.2f);
		Assert.True(Jauge.GetGoFadeOut());
		Assert.False(SoundScript.instance.GetIsPlaying("Level"));
		Assert.True(RunUntil(() => Active == "chambre", 60));
		Host.Run(2);
		// Escape in the bedroom clears echap, and the gauge then fades in to 0.
		Host.Tap(KeyCode.Escape);
		Host.Step();
		Assert.False(GameController.echap);
		Assert.True(RunUntil(() => Jauge._jauge.alpha == 0f, 40));
	}

	[Fact]
	public void EscapeIsIgnoredDuringTheGaugeFadeInOrWithoutControl()
	{
		// Two frames in, the gauge is still fading in, so the first Escape is ignored. The next
		// two are ignored with controlOK false and then with echapOK false.
		Open(frames: 2);
		Assert.True(Jauge.GetGoFadeIn());
		Host.Tap(KeyCode.Escape);
		Host.Run(50);
		s.chara.controlOK = false;
		Host.Tap(KeyCode.Escape);
		Host.Step();
		s.chara.controlOK = true;
		s.gc.echapOK = false;
		Host.Tap(KeyCode.Escape);
		Host.Step();
		Assert.False(GameController.echap);
		Assert.Equal("Zone_Exit", s.exit.tag);
		s.gc.echapOK = true;
		// It also opens where no exit is tagged.
		s.exit.tag = "Untagged";
		Host.Tap(KeyCode.Escape);
		Host.Step();
		Assert.True(GameController.echap);
	}

	[Fact]
	public void ADeathWhileTheFadeOutRunsDoesNotReloadTheLevel()
	{
		// 1.1 s after Escape the gauge fade-out is under way. A crush death at that point still
		// gives type 1, yet loads shows the bedroom load and no reload of level1_2.
		Open();
		Host.Tap(KeyCode.Escape);
		Host.RunSeconds(1.1f);
		Assert.True(Jauge.GetGoFadeOut());
		Crush();
		Assert.Equal(1, s.gc.GetTypeEnd());
		Assert.True(RunUntil(() => Active == "chambre", 60));
		Host.RunSeconds(0.5f);
		Assert.Equal(new[] { "level1_2", "chambre" }, loads);
	}

	// ---- level turns ----

	RotationController rotation;

	/// <summary>
	/// Opens level{monde}_2 with a RotationController and registers the pebble and pickup-burst
	/// prefabs, the latter as an object named Explosion. It adds four library keys (enemy2 with a
	/// null object). The hero's interpolation is set so a turn can be seen switching it off. The
	/// death object is switched off, and extra gets a Rotations container under the level for
	/// balls.
	/// </summary>
	void OpenTurning(Action<Level.Scene, GameObject> extra, int frames = 50, int monde = 3)
	{
		Open("level" + monde + "_2", monde, frames: frames, extra: x =>
		{
			GameObject controller = Level.Obj("RotationController");
			rotation = controller.AddComponent<RotationController>();
			rotation.prefabCaillou = Level.Obj("Caillou");
			Host.RegisterResource("Prefabs/FX/caillou", rotation.prefabCaillou);
			Host.RegisterResource("Prefabs/FX/sphereRot_ramassage", Level.Obj("Explosion"));
			x.bibliotheque._keys = x.bibliotheque._keys.Concat(new[] { "rotationController", "cythoteks", "enemy2", "movings" }).ToArray();
			x.bibliotheque._objets = x.bibliotheque._objets.Concat(new[] { controller, Level.Obj("Cythoteks"), null, Level.Obj("Movings") }).ToArray();
			x.hero.GetComponent<Rigidbody2D>().interpolation = RigidbodyInterpolation2D.Interpolate;
			x.death.SetActive(false);
			extra(x, Level.Obj("Rotations", x.level));
		});
	}

	/// <summary>
	/// Balls are spaced by how many children Rotations already has: first at x 40, second 43, third
	/// 46. sens is the turn direction and step. rotation is the state in which the ball is shown:
	/// one with state 1 is hidden at state 0 and shown after a turn to 1.
	/// </summary>
	static GameObject Ball(GameObject rotations, int sens, int state)
	{
		GameObject ball = Level.Obj("Boule", rotations, 40f + rotations.transform.childCount * 3f, 10f);
		Level.Box(ball, 0.5f, 0.5f, true);
		ball.AddComponent<SpriteRenderer>();
		RotationBall script = ball.AddComponent<RotationBall>();
		script.sens = sens;
		script.rotation = state;
		return ball;
	}

	[Fact]
	public void ABallTurnsTheLevelAQuarterTurnAroundTheHero()
	{
		GameObject ball = null, other = null;
		OpenTurning((x, r) => { ball = Ball(r, 1, 0); other = Ball(r, -1, 1); });
		Assert.False(other.activeSelf);
		// Touching the ball starts the turn, hides its sprite, switches off interpolation and
		// leaves one Explosion object under the level. The next frame takes gravity and control
		// away.
		Touch(ball);
		Assert.True(GameController.rotationNow);
		Assert.True(Playing("rotation"));
		Assert.False(ball.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(RigidbodyInterpolation2D.None, Rb.interpolation);
		Assert.Single(s.level.transform.Cast<Transform>(), t => t.name.StartsWith("Explosion"));
		Host.Step();
		Assert.Equal(0f, Rb.gravityScale);
		Assert.False(s.chara.controlOK);
		Assert.True(RunUntil(() => !GameController.rotationNow, 40));
		// sens 1 from state 0 ends at state 1, with the level at 270° and the camera unrotated.
		// Gravity and control come back, and the balls swap visibility.
		Assert.Equal(270f, s.level.transform.eulerAngles.z, 1);
		Assert.Equal(1, rotation.GetRotationState());
		Assert.Equal(Quaternion.identity, s.camera.transform.rotation);
		Assert.Equal(1f, Rb.gravityScale);
		Assert.True(s.chara.controlOK);
		Assert.False(ball.activeSelf);
		Assert.True(other.activeSelf);
	}

	[Fact]
	public void ATurnInWorldSixEndsOnAQuarterTurn()
	{
		GameObject ball = null;
		// The same quarter turn in world 6 gives the same angle and state.
		OpenTurning((x, r) => ball = Ball(r, 1, 0), monde: 6);
		Touch(ball);
		Assert.True(RunUntil(() => !GameController.rotationNow, 40));
		Assert.Equal(270f, s.level.transform.eulerAngles.z, 1);
		Assert.Equal(1, rotation.GetRotationState());
	}

	[Fact]
	public void TurnsBackwardsAndHalfWayAndIgnoresBallsDuringATurn()
	{
		GameObject back = null, late = null, half = null;
		OpenTurning((x, r) => { back = Ball(r, -1, 0); late = Ball(r, 1, 0); half = Ball(r, 2, 3); });
		Touch(back);
		// late is touched while the first turn still runs, so it is ignored and keeps its sprite.
		Touch(late);
		Assert.True(late.GetComponent<SpriteRenderer>().enabled);
		Assert.True(RunUntil(() => !GameController.rotationNow, 40));
		// sens -1 from state 0 wraps to state 3, at 90°. That shows half (state 3) and hides late
		// (state 0).
		Assert.Equal(3, rotation.GetRotationState());
		Assert.Equal(90f, s.level.transform.eulerAngles.z, 1);
		Assert.True(half.activeSelf && !late.activeSelf);
		Host.Run(5);
		Touch(half);
		Assert.True(RunUntil(() => !GameController.rotationNow, 40));
		// sens 2 from state 3 gives 3 + 2 = 5, which wraps to state 1, at 270°.
		Assert.Equal(1, rotation.GetRotationState());
		Assert.Equal(270f, s.level.transform.eulerAngles.z, 1);
	}

	[Fact]
	public void ANaqqExitTurnsTheLevelEveryFiveSecondsWhileItHasTargets()
	{
		OpenTurning((x, r) =>
		{
			x.exit.GetComponent<ExitController>().numberTarget = 2;
			x.exit.AddComponent<RotationNaqq>();
		}, 1);
		Host.RunSeconds(4.9f);
		Assert.Equal(0, rotation.GetRotationState());
		Host.RunSeconds(0.6f);
		Assert.Equal(1, rotation.GetRotationState());
		Host.RunSeconds(5f);
		Assert.Equal(2, rotation.GetRotationState());
		ExitController exit = s.exit.GetComponent<ExitController>();
		exit.DecreaseTarget();
		exit.DecreaseTarget();
		Host.RunSeconds(6f);
		Assert.Equal(2, rotation.GetRotationState());
	}

	// ---- launch zones ----

	[Fact]
	public void LaunchZonesJumpDashAndDropTheHeroAndTheStartDivesIt()
	{
		Open(frames: 0, extra: x =>
		{
			// The hero starts at y 10 with the dive component present.
			x.hero.transform.position = new Vector3(0f, 10f, 0f);
			Level.Obj("Depart").AddComponent<AccelerateAtStart>();
		});
		Host.Step();
		// After one Step the vertical speed is -15 plus one 0.02 s step of gravity at 9.81.
		Assert.Equal(-15f - 9.81f * 0.02f, Rb.velocity.y, 2);
		Assert.True(s.chara.anim.GetBool("Depart"));
		Assert.True(RunUntil(() => s.chara.getIsGrounded(), 100));
		Host.Run(5);

		GameObject pad = Zone<TriggerJumpScript>(50f, 0f);
		pad.GetComponent<TriggerJumpScript>()._jumpForce = 500f;
		Touch(pad);
		Host.Step();
		// A jump force of 500 gives a vertical speed of 10, less one gravity step. The pad then
		// turns off its own collider.
		Assert.Equal(10f - 9.81f * 0.02f, Rb.velocity.y, 2);
		Assert.True(Playing("jump"));
		Assert.False(pad.GetComponent<Collider2D>().enabled);

		// An NPC is recognised by its child Corps tagged NPC. A pad at the same spot with
		// accelerationX 100 sets its velocity to (2, 10).
		GameObject npc = Level.Obj("PNJ", null, 60f, 5f);
		npc.AddComponent<Rigidbody2D>().gravityScale = 0f;
		Level.Box(Level.Obj("Corps", npc, 60f, 5f, "NPC"), 0.5f, 0.5f, true);
		GameObject pad2 = Zone<TriggerJumpScript>(60f, 5f);
		pad2.GetComponent<TriggerJumpScript>()._jumpForce = 500f;
		pad2.GetComponent<TriggerJumpScript>()._accelerationX = 100f;
		Host.Run(2);
		Assert.Equal(new Vector2(2f, 10f), npc.GetComponent<Rigidbody2D>().velocity);

		Assert.True(RunUntil(() => s.chara.getIsGrounded(), 100));
		// With the hero moving right, the dash zone sets velocity (5.3, 0), and the dash is over 4
		// frames later.
		Host.Tap(KeyCode.RightArrow);
		Host.Run(3);
		Touch(Zone<TriggerDash>(50f, 0f));
		Assert.True(s.chara.GetDash());
		Assert.Equal(new Vector2(5.3f, 0f), Rb.velocity);
		Host.Run(4);
		Assert.False(s.chara.GetDash());

		Touch(Zone<Fallstraight>(50f, 0f));
		// The straight-fall zone sets (-2, -7) and removes gravity.
		Assert.Equal(new Vector2(-2f, -7f), Rb.velocity);
		Assert.Equal(0f, Rb.gravityScale);
	}

	// ---- stop, turn, control and time zones ----

	[Fact]
	public void AStopZoneFreezesTheHeroUntilItLeavesUnlessItBlocks()
	{
		Open(extra: x =>
		{
			// Two 1×2 stop zones at x 3 and x 12. Only the second blocks.
			Zone<TriggerStopScript>(3f, 0f, 1f, 2f);
			Zone<TriggerStopScript>(12f, 0f, 1f, 2f).GetComponent<TriggerStopScript>()._block = true;
		});
		Host.Tap(KeyCode.RightArrow);
		Assert.True(RunUntil(() => !s.chara.controlOK, 60));
		Host.Step();
		Assert.Equal(0f, Rb.velocity.x);
		Assert.Equal(0f, s.chara.anim.GetFloat("Speed"));
		// Leaving the plain zone gives control back. Leaving the blocking one at x 12 does not.
		MoveTo(s.hero, 6f, 0.1f);
		Assert.True(s.chara.controlOK);
		Host.Tap(KeyCode.RightArrow);
		Assert.True(RunUntil(() => !s.chara.controlOK, 60));
		MoveTo(s.hero, 15f, 0.1f);
		Assert.False(s.chara.controlOK);

		GameObject brain = Level.Obj("Brain", null, 40f, 0f);
		brain.AddComponent<Rigidbody2D>().gravityScale = 0f;
		Level.Box(brain, 1f, 1f);
		// The boss script is disabled, so only the stop zone changes _moveOK when the brain enters
		// it.
		BossBrain boss = brain.AddComponent<BossBrain>();
		boss.enabled = false;
		boss._moveOK = true;
		MoveTo(brain, 3f, 0f);
		Assert.False(boss._moveOK);

		GameObject garde = Level.Obj("Garde", null, 30f, 5f);
		garde.AddComponent<Rigidbody2D>().gravityScale = 0f;
		GameObject cythotek = Level.Obj("Cythotek", garde, 30f, 5f, "Cythotek");
		Level.Box(cythotek, 0.5f, 0.5f, true);
		GardeMobile g = garde.AddComponent<GardeMobile>();
		g.enabled = false;
		g.anim = cythotek.AddComponent<Animator>();
		g.sens = 1;
		g.maxSpeed = 2f;
		// A restarting zone holds the guard still with sens 1 for at least 0.9 s. By 1.1 s the
		// guard starts again reversed, with sens -1, x scale -1, maxSpeed kept at 2 and Depart
		// set.
		Zone<TriggerStopScript>(40f, 5f).GetComponent<TriggerStopScript>()._restart = true;
		MoveTo(garde, 40f, 5f, 1);
		Assert.True(g.getImmobile());
		Host.RunSeconds(0.9f);
		Assert.True(g.getImmobile() && g.sens == 1);
		Host.RunSeconds(0.2f);
		Assert.False(g.getImmobile());
		Assert.True(g.anim.GetBool("Depart"));
		Assert.Equal(-1, g.sens);
		Assert.Equal(2f, g.maxSpeed);
		Assert.Equal(-1f, garde.transform.localScale.x);

		GameObject robot = Level.Obj("Rouxbot", null, 30f, 8f);
		robot.AddComponent<Rigidbody2D>().gravityScale = 0f;
		GameObject corps = Level.Obj("Corps", robot, 30f, 8f, "Rouxbot");
		Level.Box(corps, 0.5f, 0.5f, true);
		RouxbotScript r = robot.AddComponent<RouxbotScript>();
		r.enabled = false;
		r.anim = corps.AddComponent<Animator>();
		r.sens = 1;
		// The robot's restart comes sooner, within 0.6 s, and also reverses it.
		Zone<TriggerStopScript>(50f, 8f).GetComponent<TriggerStopScript>()._restart = true;
		MoveTo(robot, 50f, 8f, 1);
		Assert.True(r.getImmobile());
		Host.RunSeconds(0.6f);
		Assert.False(r.getImmobile());
		Assert.True(r.anim.GetBool("Depart"));
		Assert.Equal(-1, r.sens);
		Assert.Equal(-1f, robot.transform.localScale.x);
	}

	[Fact]
	public void TurnControlAndSlowMotionZones()
	{
		Open();
		GameObject npc = Level.Obj("PNJ", null, 40f, 5f, "NPC");
		npc.AddComponent<Rigidbody2D>().gravityScale = 0f;
		Level.Box(npc, 0.5f, 0.5f, true);
		// Two frames after the turn zone is created on the NPC, the NPC has x scale -1 and the
		// zone's collider is off.
		GameObject turn = Zone<TriggerTurnScript>(40f, 5f);
		Host.Run(2);
		Assert.Equal(-1f, npc.transform.localScale.x);
		Assert.False(turn.GetComponent<Collider2D>().enabled);
		// Only the hero's trigger collider, or both its colliders would each flip it.
		s.hero.GetComponent<Collider2D>().enabled = false;
		// Gravity 0 keeps the hero where it is while its first collider is off.
		Rb.gravityScale = 0f;
		Touch(Zone<TriggerTurnScript>(50f, 0f));
		Assert.Equal(-1f, s.hero.transform.localScale.x);
		s.hero.GetComponent<Collider2D>().enabled = true;

		GameObject control = Zone<Triggercontrol>(50f, 0f);
		Touch(control);
		Assert.False(s.chara.controlOK);
		// Moving the zone back to x 50 makes the hero leave it, which gives control back.
		MoveTo(control, 50f, 0f);
		Assert.True(s.chara.controlOK);
		Touch(Zone<TriggerTime>(50f, 0f));
		// The time zone sets Time.timeScale to 0.25.
		Assert.Equal(0.25f, Time.timeScale);
	}

	// ---- teleports ----

	[Fact]
	public void PortalsMoveLivingsOncePerSecondAndTriggersMoveTargets()
	{
		Open();
		GameObject a = Zone<TeleportScript>(40f, 0f, 1f, 1f, "Teleport"), b = Zone<TeleportScript>(60f, 5f, 1f, 1f, "Teleport");
		a.GetComponent<TeleportScript>().secondTeleport = b;
		// Portal a leads to b with orientation 2, so a living arrives at b's position plus 0.5 on
		// x: (60.5, 5, 0).
		a.GetComponent<TeleportScript>().orientationSecond = 2;
		GameObject beast = Level.Obj("Bestiole", s.livings, 30f, 0f);
		beast.AddComponent<Rigidbody2D>().gravityScale = 0f;
		Level.Box(beast, 0.4f, 0.4f, true);
		// One Step first so the beast is in place before it is moved.
		Host.Step();
		MoveTo(beast, 40f, 0f, 1);
		Assert.Equal(new Vector3(60.5f, 5f, 0f), beast.transform.position);
		// Going back at once leaves the beast at 40, because the portal has just been used. After
		// 50 frames, which the test name puts at a second, it carries the beast again.
		MoveTo(beast, 30f, 0f, 1);
		MoveTo(beast, 40f, 0f, 1);
		Assert.Equal(new Vector3(40f, 0f, 0f), beast.transform.position);
		MoveTo(beast, 30f, 0f, 50);
		MoveTo(beast, 40f, 0f, 1);
		Assert.Equal(new Vector3(60.5f, 5f, 0f), beast.transform.position);

		GameObject cible = Level.Obj("Cible", Level.Obj("Parent", null, 5f, 5f), 0f, 0f);
		TriggerTeleport tp = Zone<TriggerTeleport>(70f, 0f).GetComponent<TriggerTeleport>();
		tp._cible = cible;
		// The trigger acts on the hero only, and sets the target's local position under its
		// parent.
		tp._declencheur = s.hero;
		tp._newPos = new Vector3(1f, 2f, 0f);
		Touch(tp.gameObject);
		Assert.Equal(new Vector3(1f, 2f, 0f), cible.transform.localPosition);
	}

	[Fact]
	public void LoopingGroundRelaysMoveTheOtherPlatformSixtyOnAndReArmIt()
	{
		GameObject herbe = null, first = null, second = null;
		Open(extra: x =>
		{
			// Herbe has Touffes at (1, 1) and a Touffe inside it. The second relay starts inactive
			// at (-50, 4). Each relay points at the other, and both share herbe.
			herbe = Level.Obj("Herbe");
			Level.Obj("Touffe", Level.Obj("Touffes", herbe, 1f, 1f), 2f, 1f);
			first = Zone<TriggerTPPlatform>(3f, 0f, 1f, 2f);
			second = Zone<TriggerTPPlatform>(-50f, 4f, 1f, 2f);
			second.SetActive(false);
			first.GetComponent<TriggerTPPlatform>()._platform = second;
			second.GetComponent<TriggerTPPlatform>()._platform = first;
			first.GetComponent<TriggerTPPlatform>()._herbe = second.GetComponent<TriggerTPPlatform>()._herbe = herbe;
		});
		MoveTo(s.hero, 3f, 0.1f);
		// Entering the first relay activates the second and moves it from (-50, 4) to (10, 0), and
		// lifts every herbe descendant to local y 50.
		Assert.True(second.activeSelf);
		Assert.Equal(new Vector3(10f, 0f, 0f), second.transform.position);
		Assert.All(herbe.GetComponentsInChildren<Transform>().Skip(1), t => Assert.Equal(50f, t.localPosition.y));
		// Leaving and re-entering the first relay does not move the second again. Reaching the
		// second moves the first from 3 to 63, and the first then moves the second to 70, each 60
		// further on x.
		MoveTo(s.hero, 0f, 0.1f);
		MoveTo(s.hero, 3f, 0.1f);
		Assert.Equal(10f, second.transform.position.x);
		MoveTo(s.hero, 10f, 0.1f);
		Assert.Equal(63f, first.transform.position.x);
		MoveTo(s.hero, 63f, 0.1f);
		Assert.Equal(70f, second.transform.position.x);
	}
}
