/*
 * Drives the hero in level1_2 through keyboard taps and direct calls, and checks running, jumps,
 * wall and ceiling contact, dashes, the flashback hero's flight, and timed invincibility and
 * light. Each test calls Open, then asserts on the hero's rigidbody, animator parameters, playing
 * sounds and child objects. Rb and Anim look up the current scene's hero on every access, so they
 * follow s after each Open. Several checks find hero children by index and depend on the hero's
 * child order.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : Kit
{
	Level.Scene s;
	Rigidbody2D Rb { get { return s.hero.GetComponent<Rigidbody2D>(); } }
	Animator Anim { get { return s.chara.anim; } }

	void Open(Action<Level.Scene> extra = null)
	{
		// Runs 40 steps after loading, so every test starts from the state the level reaches by
		// then.
		s = Level.Load("level1_2", 1, 2, extra);
		Host.Run(40);
	}

	/// <summary>
	/// Callers pass 1 to act on the jump right away, or 8 to be airborne before a mid-air action.
	/// </summary>
	void Jump(int frames = 5)
	{
		Host.Tap(KeyCode.Space);
		Host.Run(frames);
	}

	[Fact]
	public void RunKeyStartsTheHeroAWallTurnsItAndJumpKeyJumps()
	{
		// A wall 3 units to the right turns the hero: 5.3 becomes -5.3 and the scale flips to -1
		// within 100 steps, and a jump then gives an upward velocity between 10 and 11.
		Open(x => Level.Solid("MurDroit", x.level, 3f, 1f, 1f, 3f, Level.WallLayer));
		Host.Tap(KeyCode.RightArrow);
		Host.Step();
		Assert.True(Playing("changeArrow"));
		Assert.True(Anim.GetBool("Depart"));
		Assert.Equal(1f, Anim.GetFloat("Speed"));
		Host.Step();
		Assert.Equal(5.3f, Rb.velocity.x, 3);
		Assert.True(RunUntil(() => s.hero.transform.localScale.x == -1f, 100));
		Host.Step();
		Assert.Equal(-5.3f, Rb.velocity.x, 3);
		Host.Tap(KeyCode.Space);
		Host.Run(2);
		Assert.True(Playing("jump"));
		Assert.InRange(Rb.velocity.y, 10f, 11f);
	}

	[Fact]
	public void JumpKeyOnTheLevelsWallInTheAirWallJumpsAway()
	{
		Open();
		// From x -17, running left toward the level's own wall and jumping puts the hero in the
		// Wall state while airborne.
		s.hero.transform.position = new Vector3(-17f, 0.1f, 0f);
		Host.Tap(KeyCode.LeftArrow);
		Jump(1);
		Assert.True(RunUntil(() => Anim.GetBool("Wall"), 60));
		Assert.False(s.chara.getIsGrounded());
		// Stopping the first jump sound makes the later Playing(jump) check reflect the wall jump
		// itself.
		SoundScript.instance.StopSound("jump", 0f);
		Jump(1);
		Assert.True(Anim.GetBool("WallJump"));
		Assert.True(Playing("jump"));
		// The wall jump turns the hero right, and within 5 steps it moves right faster than 4 and
		// up faster than 8.
		Assert.Equal(1f, s.hero.transform.localScale.x);
		Host.Run(5);
		Assert.True(Rb.velocity.x > 4f && Rb.velocity.y > 8f && s.hero.transform.position.x > -19.5f);
	}

	[Fact]
	public void LeftKeyInTheAirBackdashesWithFiveGhostsForSixteenSteps()
	{
		Open();
		Jump(8);
		Host.Tap(KeyCode.LeftArrow);
		Host.Step();
		Assert.True(s.chara.GetBackdash());
		Assert.True(Playing("dash"));
		Host.Step();
		Assert.True(Anim.GetBool("Backdash"));
		int steps = 1;
		// Counts steps including the tap's own step. The backdash must last exactly 16, leaving 5
		// ghost copies at z 5 under livings that are all gone within 0.6 s.
		while (s.chara.GetBackdash() && steps < 40) { Host.Step(); steps++; }
		Assert.Equal(16, steps);
		Func<Transform[]> ghosts = () => s.livings.transform.Cast<Transform>().Where(t => t.name.StartsWith("Fantome")).ToArray();
		Assert.Equal(5, ghosts().Length);
		Assert.All(ghosts(), g => Assert.Equal(5f, g.position.z));
		Host.RunSeconds(0.6f);
		Assert.Empty(ghosts());
	}

	[Fact]
	public void HeroHangsFromACeilingAndJumpKeyDropsIt()
	{
		Open(x => Level.Solid("Plafond", x.level, 4f, 2.1f, 12f, 1f, Level.CeilingLayer));
		Jump(1);
		Assert.True(RunUntil(() => Anim.GetBool("Ceiling"), 60));
		// While hanging, gravity is 0 and the hero rises at 2; jumping restores gravity 1.
		Host.Step();
		Assert.Equal(0f, Rb.gravityScale);
		Assert.Equal(2f, Rb.velocity.y, 3);
		Assert.True(Playing("ceiling hang"));
		Jump(2);
		Assert.True(Playing("quit_ceiling"));
		Assert.Equal(1f, Rb.gravityScale);
		Assert.False(Playing("ceiling hang"));
	}

	[Fact]
	public void JumpKeyDashesInTheAirAndBreaksAFragileBlockUnderfoot()
	{
		GameObject fragile = null;
		Open(x =>
		{
			fragile = Level.Obj("Fragile", x.level);
			fragile.AddComponent<Breakable>();
			GameObject bloc = Level.Solid("Bloc", fragile, 6f, -0.25f, 2f, 0.5f, Level.BreakableLayer);
			Level.Box(bloc, 2f, 1.4f, true);
		});
		// The first dash step keeps x at 5.3 with y zeroed, the next raises x to about 30.3, and
		// three steps later the dash is over.
		s.chara._canDash = true;
		Jump(8);
		Host.Tap(KeyCode.Space);
		Host.Step();
		Assert.True(s.chara.GetDash());
		Assert.Equal(new Vector2(5.3f, 0f), Rb.velocity);
		Host.Step();
		Assert.True(s.chara.GetDash());
		Assert.Equal(30.3f, Rb.velocity.x, 1);
		Host.Run(3);
		Assert.False(s.chara.GetDash());

		// Jumping from the block, once landed on it, destroys the Fragile object.
		Assert.True(RunUntil(() => s.hero.transform.position.x > 5.5f && s.chara.getIsGrounded(), 100));
		Assert.True(fragile != null);
		Jump(1);
		Assert.True(fragile == null);

		// An object tagged Walls moved onto the hero makes its WallColliders child report walling.
		GameObject wall = Level.Obj("Cloison", null, 50f, 0f, "Walls");
		Level.Box(wall, 1f, 1f, true);
		MoveTo(wall, s.hero.transform.position.x, s.hero.transform.position.y);
		Assert.True(s.hero.GetComponentInChildren<WallColliders>().GetIsWalling());
	}

	[Fact]
	public void FlashbackHeroStartsFliesOnSpaceFallsFasterAndBreaksANaqq()
	{
		CharacterSecondScript second = null;
		ParticleSystem fx = null;
		GameObject naqq = null;
		Open(x =>
		{
			second = Flashback(x);
			fx = second.fxFly.GetComponent<ParticleSystem>();
			naqq = Level.Obj("Naqq", null, 40f, 40f, "Naqq");
			Level.Box(naqq, 1f, 1f, true);
			naqq.AddComponent<NaqqScript>();
		});
		Rigidbody2D rb = Rb;
		second.speedDirection = 1;
		Host.Step();
		Assert.True(second.anim.GetBool("Depart"));
		Host.Press(KeyCode.Space);
		Host.Run(3);
		Assert.True(fx.isPlaying);
		Assert.True(second.anim.GetBool("Fly"));
		Assert.Equal(5.3f, rb.velocity.x, 3);
		// Flight sets the vertical velocity to 4, and one step of gravity, 9.81 times 0.02, leaves
		// about 3.80.
		Assert.Equal(4f - 9.81f * 0.02f, rb.velocity.y, 2);
		Host.Run(60);
		// The naqq touched during flight loses its collider at once and is destroyed by the end of
		// the fall.
		MoveTo(naqq, s.hero.transform.position.x, s.hero.transform.position.y, 1);
		Assert.False(naqq.GetComponent<Collider2D>().enabled);
		Host.Release(KeyCode.Space);
		Host.Run(2);
		Assert.False(fx.isPlaying);
		float before = rb.velocity.y;
		Host.Step();
		// After Space is released the velocity drops by 0.5 a step until it settles at -8.2 less
		// one step of gravity, about -8.40.
		Assert.Equal(before - 0.5f, rb.velocity.y, 3);
		Host.Run(25);
		Assert.Equal(-8.2f - 9.81f * 0.02f, rb.velocity.y, 1);
		Assert.True(naqq == null);
	}

	[Fact]
	public void ADialogHeroRunningOnTheGroundTakesANewGroundSpeed()
	{
		CharacterSecondScript second = null;
		Open(x =>
		{
			second = Flashback(x);
			second.IsDialog = true;
			second.Bouche = x.hero.transform.Find("Bouche").gameObject;
		});
		second.speedDirection = 1;
		Host.Run(3);
		// SetSpeedGround takes effect while running on the ground: two steps later the velocity is
		// 3.
		second.SetSpeedGround(3f);
		Host.Run(2);
		Assert.Equal(3f, Rb.velocity.x, 3);
	}

	[Fact]
	public void InvincibilityLastsFiveSecondsAndTheLightFadesAfterItsTime()
	{
		Open();
		// Children are picked by index: 7 holds the light, 6 the particles, and the second-to-last
		// the body animator.
		Transform[] t = s.hero.GetComponentsInChildren<Transform>();
		Light light = t[7].GetComponent<Light>();
		Animator body2 = t[t.Length - 2].GetComponent<Animator>();
		CanvasGroup white = s.camera.GetComponent<TransitionCamera>()._myCGWhite;
		s.chara.StartInvicible(true);
		s.chara.DisplayInvicible(true);
		// Layer 16 is ignored for at least 4.9 s and no longer at 5.1 s; at the end the light is
		// off, the particles stop and NumAnim becomes 2.
		Assert.True(Physics2D.GetIgnoreLayerCollision(Level.HeroLayer, 16));
		Assert.True(Anim.GetBool("Invincible"));
		Assert.Equal(8f, light.intensity);
		Assert.True(t[6].GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(1f, white.alpha);
		Assert.Equal(1, body2.GetInteger("NumAnim"));
		Host.RunSeconds(4.9f);
		Assert.True(Physics2D.GetIgnoreLayerCollision(Level.HeroLayer, 16));
		Host.RunSeconds(0.2f);
		Assert.False(Physics2D.GetIgnoreLayerCollision(Level.HeroLayer, 16));
		Assert.False(Anim.GetBool("Invincible"));
		Assert.Equal(0f, light.intensity);
		Assert.False(t[6].GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(2, body2.GetInteger("NumAnim"));

		// With a light time of 10 s the intensity holds at 8 until 7.9 s, is between 1 and 7 at
		// 8.9 s, and is 0 by 10.1 s.
		s.chara.SetTimeLight(10f);
		s.chara.Lighten();
		Host.RunSeconds(7.9f);
		Assert.Equal(8f, light.intensity);
		Host.RunSeconds(1f);
		Assert.InRange(light.intensity, 1f, 7f);
		Host.RunSeconds(1.2f);
		Assert.Equal(0f, light.intensity);
	}
}
