/*
 * Drives three dialogue scenes from key presses and checks what each one shows: the Babi guard's
 * gate line, the brain's welcome, random question and comment, and the Rouxbot name quiz with its
 * three choices. Helpers build each speaker with its children in a fixed order, because the tests
 * reach mouths, anchors and faces by their index in GetComponentsInChildren, where index 0 is the
 * root itself. Each test then presses Return or an arrow key through Press and asserts bubble
 * text, whether a canvas is enabled, animator parameters and whether a sound is playing.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests : Kit
{
	// A canvas with a bubble child and a Text, hidden.
	static Canvas Bubble(string name)
	{
		GameObject go = Level.Obj(name);
		Level.Obj("Bulle", go).AddComponent<Image>();
		Level.Obj("Texte", go).AddComponent<Text>();
		Canvas c = go.AddComponent<Canvas>();
		// Starts hidden, so an assertion that the canvas is enabled shows the dialogue component
		// turned it on.
		c.enabled = false;
		return c;
	}

	/// <summary>
	/// Reads the first Text under the canvas; in a Bubble that is the Texte child, its only Text.
	/// </summary>
	static string Said(Canvas c) { return c.GetComponentInChildren<Text>().text; }

	/// <summary>
	/// Pairs the tap with one Host.Step, so an assertion right after Press sees the state after
	/// that step.
	/// </summary>
	static void Press(KeyCode key) { Host.Tap(key); Host.Step(); }

	// The guard of Babi at (3, 0): T[1] mouth, T[3] bubble anchor, T[last] the body's Animator.
	static GardeBabiController Guard(int key)
	{
		// The root at (3, 0), tagged Babidabouwi, is T[0] in GetComponentsInChildren, so the
		// children below must keep this order.
		GameObject g = Level.Obj("GardeBabi", null, 3, 0, "Babidabouwi");
		g.AddComponent<Rigidbody2D>().gravityScale = 0;
		// The box built here is the zone the first test reads back as Collider2D and expects to
		// switch off and on again.
		Level.Box(g, 0.6f, 1f, true);
		Level.Obj("Bouche", g, 3, 0.5f).AddComponent<Animator>();
		Level.Obj("Corps", g, 3, 0);
		Level.Obj("Ancre", g, 3.5f, 1.5f);
		// Visuel is created last so it stays T[last]; a child added after it would move that
		// index.
		Level.Obj("Visuel", g, 3, 0).AddComponent<Animator>();
		g.AddComponent<BabidabouwiScript>();
		GardeBabiController c = g.AddComponent<GardeBabiController>();
		c._babiGarde = g;
		// _key picks the line the guard says: the tests use 0 for the first line and 10 for the
		// last one.
		c._key = key;
		c._canvasBulle = Bubble("BulleGarde");
		return c;
	}

	static Level.Scene GuardScene(int key, out GardeBabiController guard)
	{
		GardeBabiController g = null;
		// The guard is built inside the load callback and held in a local, because an out
		// parameter can't be used inside a lambda; it is copied to guard after Host.Run(2).
		Level.Scene s = Level.Load("level1_2", extra: x => { x.cinematic.AddComponent<MoveCharacter>(); g = Guard(key); });
		Host.Run(2);
		guard = g;
		return s;
	}

	[Fact]
	public void GuardTellsItsLineAndSendsTheHeroBackOnValidate()
	{
		GardeBabiController g;
		Level.Scene s = GuardScene(0, out g);
		// T[1] is the Bouche child, whose Animator carries NumBouche.
		Animator mouth = g.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>();
		// Moving the hero onto the guard at (3, -0.1) starts the talk: control is taken away and
		// the mouth switches to 1.
		MoveTo(s.hero, 3, -0.1f);
		Assert.False(s.chara.controlOK);
		Assert.Equal(1, mouth.GetInteger("NumBouche"));
		Assert.True(Playing("bulles"));
		Assert.Equal("Halte ! Personne ne passe sans ma permission.", Said(g._canvasBulle));
		Assert.True(g._canvasBulle.enabled);
		// The bubble is placed at the Ancre child's (3.5, 1.5) with z set to -5.
		Assert.Equal(new Vector3(3.5f, 1.5f, -5f), g._canvasBulle.transform.position);

		// Waits 0.3 seconds first; the next test shows that a Return pressed at once is ignored.
		Host.RunSeconds(0.3f);
		Press(KeyCode.Return);
		Collider2D zone = g.GetComponent<Collider2D>();
		Assert.False(g._canvasBulle.enabled);
		Assert.False(zone.enabled);
		// Validating advances _key from 0 to 1, sends the hero left (speedDirection -1, Depart on)
		// and disables the zone for a moment.
		Assert.Equal(1, g._key);
		Assert.Equal(-1, s.chara.speedDirection);
		Assert.True(s.chara.anim.GetBool("Depart"));
		Host.RunSeconds(0.25f);
		// After 0.25 seconds the zone is back, and the hero, in control again, moves left faster
		// than 5 units per second.
		Assert.True(zone.enabled);
		Assert.True(s.chara.controlOK);
		Assert.True(s.hero.GetComponent<Rigidbody2D>().velocity.x < -5f);
		Host.RunSeconds(0.5f);
		// The mouth goes back to 0 only after a further 0.5 seconds.
		Assert.Equal(0, mouth.GetInteger("NumBouche"));
	}

	[Fact]
	public void GuardIgnoresAnEarlyPressAndWalksAwayAfterItsLastLine()
	{
		GardeBabiController g;
		Level.Scene s = GuardScene(10, out g);
		MoveTo(s.hero, 3, -0.1f);
		// This press comes in the same step the talk starts, so the bubble stays open and control
		// stays off.
		Press(KeyCode.Return);
		Assert.True(g._canvasBulle.enabled);
		Assert.False(s.chara.controlOK);
		Assert.Equal("C'est bon, tu as gagné. Je m'en vais. Passe.", Said(g._canvasBulle));
		Host.RunSeconds(0.2f);
		// After 0.2 seconds the press is taken: the bubble closes and control returns at once.
		Press(KeyCode.Return);
		Assert.False(g._canvasBulle.enabled);
		Assert.True(s.chara.controlOK);
		Host.RunSeconds(0.5f);
		Assert.False(g.GetComponent<Collider2D>().enabled);
		// Instead of sending the hero back, the guard drops its zone and leaves at -10 (checked to
		// 3 decimals), _key stays 10 and Depart stays off.
		Assert.Equal(-10f, g.GetComponent<Rigidbody2D>().velocity.x, 3);
		Assert.Equal(10, g._key);
		Assert.False(s.chara.anim.GetBool("Depart"));
	}

	/// <summary>
	/// Sets up Level.Services and the sound object for the tests that build their scene with
	/// Host.Build.
	/// </summary>
	static void Services()
	{
		Level.Services();
		Level.SoundObject();
	}

	[Fact]
	public void BrainAsksARandomQuestionCommentsItAndOffersARestart()
	{
		DialogBrain brain = null;
		Canvas board = null;
		GameObject restart = null;
		Host.Build(() =>
		{
			Services();
			GameObject b = Level.Obj("Brain", null, 5, 2);
			// A, B and Ancre (at 6, 4) come first so that Visuel is the last child, read back
			// below as the face.
			Level.Obj("A", b); Level.Obj("B", b); Level.Obj("Ancre", b, 6, 4);
			Level.Obj("Visuel", b).AddComponent<Animator>();
			brain = b.AddComponent<DialogBrain>();
			brain._canvasBulle = Bubble("BulleBrain");
			brain._restart = restart = Level.Obj("Restart");
			brain._restart2 = Level.Obj("Restart2");
			brain._startFin = Level.Obj("Fin");
			// Both restart objects and Fin start inactive, so restart.activeSelf later shows the
			// brain switched it on.
			restart.SetActive(false); brain._restart2.SetActive(false); brain._startFin.SetActive(false);
			board = Bubble("Tableau");
			Level.Obj("QuestionController").AddComponent<QuestionController>()._canvasQuestion = board;
		});
		Host.Step();
		Animator face = brain.GetComponentsInChildren<Transform>().Last().GetComponent<Animator>();
		QuestionController questions = GameObject.Find("QuestionController").GetComponent<QuestionController>();
		// Content 0 is the welcome line, shown at the Ancre position with z -5 and face Expression
		// 1.
		brain.ChooseContent(0);
		Assert.Equal("Bienvenue dans ma tête. Réponds à mes questions, si tu peux.", Said(brain._canvasBulle));
		Assert.Equal(new Vector3(6, 4, -5), brain._canvasBulle.transform.position);
		Assert.True(Playing("bulles"));
		Assert.Equal(1, face.GetInteger("Expression"));

		LanguageManager lang = LanguageManager.Instance;
		Press(KeyCode.Return);
		// The first Return shows a question, which must be one of the ten brain_N_question texts
		// from LanguageManager; the question count is still 0.
		string question = Said(brain._canvasBulle);
		Assert.Contains(question, Enumerable.Range(1, 10).Select(n => lang.GetTextValue("brain_" + n + "_question")));
		Assert.Equal(0, questions.GetNbQuestions());
		Press(KeyCode.Return);
		// The second Return shows one of the ten BrainComment_q_N comments, copies the question
		// onto the board canvas and raises the count to 1.
		Assert.Contains(Said(brain._canvasBulle), Enumerable.Range(1, 10).Select(n => lang.GetTextValue("BrainComment_q_" + n)));
		Assert.Equal(question, Said(board));
		Assert.True(board.enabled);
		Assert.Equal(1, questions.GetNbQuestions());
		// The third Return offers the restart and hides the bubble; the face is back to 0 within
		// 1.1 seconds, and another Return leaves the count at 1.
		Press(KeyCode.Return);
		Assert.True(restart.activeSelf);
		Assert.False(brain._canvasBulle.enabled);
		Host.RunSeconds(1.1f);
		Assert.Equal(0, face.GetInteger("Expression"));
		Press(KeyCode.Return);
		Assert.Equal(1, questions.GetNbQuestions());
	}

	[Fact]
	public void RouxbotQuizShowsChoicesMovesTheFocusAndEndsWithTheCutscene()
	{
		DialogChoiceController quiz = null;
		GameObject rouxbot = null, cinematic = null;
		Host.Build(() =>
		{
			Services();
			rouxbot = Level.Obj("Rouxbot", null, 4, 0);
			Level.Obj("Bouche", rouxbot).AddComponent<Animator>();
			GameObject hero = Level.Obj("Heros", null, 0, 0);
			Level.Obj("Bouche", hero).AddComponent<Animator>();
			cinematic = Level.Obj("Cinematique");
			cinematic.SetActive(false);
			quiz = Level.Obj("Quiz").AddComponent<DialogChoiceController>();
			quiz._targetRouxbot = Level.Obj("Cible", rouxbot, 4, 2);
			quiz._targetvridniX = Level.Obj("Cible", hero, 0, 2);
			quiz._canvasRouxbot = Bubble("BulleRouxbot");
			quiz._canvasvridniX = Bubble("BulleHeros");
			// Three choice bubbles, each with a target at (i * 2, 4).
			quiz._canvasIdee = new Canvas[3];
			quiz._targetIdee = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				quiz._canvasIdee[i] = Bubble("Idee" + i);
				quiz._targetIdee[i] = Level.Obj("CibleIdee" + i, null, i * 2, 4);
			}
			quiz._cinematic = cinematic;
		});
		Host.Step();
		Animator mouth = rouxbot.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>();
		Text[] ideas = quiz._canvasIdee.Select(c => c.GetComponentInChildren<Text>()).ToArray();
		Assert.Equal("Bip. Quel est ton nom ?", Said(quiz._canvasRouxbot));
		Assert.Equal(1, mouth.GetInteger("NumBouche"));

		// Return replaces the question with the three answers, the first highlighted yellow;
		// RightArrow moves the highlight to the second.
		Press(KeyCode.Return);
		Assert.Equal(new[] { "Je m'appelle vridniX.", "Je ne sais plus.", "Ça ne te regarde pas." }, ideas.Select(t => t.text));
		Assert.Equal(new[] { Color.yellow, Color.white, Color.white }, ideas.Select(t => t.color));
		Press(KeyCode.RightArrow);
		Assert.Equal(new[] { Color.white, Color.yellow, Color.white }, ideas.Select(t => t.color));
		// Choosing the second answer speaks it in the hero's bubble and hides Rouxbot's bubble and
		// the choices.
		Press(KeyCode.Return);
		Assert.Equal("Je ne sais plus.", Said(quiz._canvasvridniX));
		Assert.False(quiz._canvasRouxbot.enabled);
		Assert.False(quiz._canvasIdee[0].enabled);
		Host.RunSeconds(1f);
		Assert.Equal(0, mouth.GetInteger("NumBouche"));

		Press(KeyCode.Return);
		Assert.Equal("Bip. Que fais-tu ici ?", Said(quiz._canvasRouxbot));
		Press(KeyCode.Return);
		// The test expects LeftArrow here to highlight the third answer, which Return then speaks.
		Press(KeyCode.LeftArrow);
		Assert.Equal(Color.yellow, ideas[2].color);
		Press(KeyCode.Return);
		Assert.Equal("Je suis perdu.", Said(quiz._canvasvridniX));
		// Nine more Returns still leave the cutscene off; the tenth starts it and hides the hero's
		// bubble.
		for (int i = 0; i < 9; i++)
			Press(KeyCode.Return);
		Assert.False(cinematic.activeSelf);
		Press(KeyCode.Return);
		Assert.True(cinematic.activeSelf);
		Assert.False(quiz._canvasvridniX.enabled);
	}
}
