/*
 * Drives the two-fighter scene one `Run` line at a time and reads the results back from the scene.
 * A `Run` line can hold input axes and buttons, `set` lines, `*n` repeats and an empty frame. The
 * Scene base constructor rebuilds the scene for every test, and one test rebuilds it again partway
 * through. Checks cover Player flags and state, Rigidbody velocities after one frame, Health
 * values and the printed `PlayOneShot` sound calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The later fighter: the two fighters of the example's scene.
public class FighterTests : Scene {
	
	/// <summary>
	/// These properties are expression-bodied, so each read finds the object again; after the
	/// reload at Engine.Load, `manager` reads the new scene.
	/// </summary>
	Player player => Get<Player>("Player 0");
	Health health => Get<Health>("Player 0");
	SceneManager manager => Get<SceneManager>("Scene Manager");
	Rigidbody Body (string name) => Get<Rigidbody>(name);
	
	// A contact from the other fighter's left hand.
	static Collision Punch => new Collision {
		collider = Get<Collider>("Player 1/leftHand"),
		relativeVelocity = Vector3.forward * 3,
		contacts = new[] { new ContactPoint() }
	};
	
	[Fact]
	public void InputGivesACameraRelativeDirectionPunchOrGrabLiftAndTaunt () {
		// Both axes at 1 give (1, 0, 1) normalized, about (0.707, 0, 0.707).
		Run("P1 Horizontal=1, P1 Vertical=1");
		Assert.Equal(new Vector3(1, 0, 1).normalized, player.direction);
		
		Run("P1 Left Punch & Grab, P1 Gesture");
		Assert.True(player.taunt);
		// The punch shows up one empty frame after the press, and grab stays off, so a
		// single-frame press counts as a punch.
		Run("");
		Assert.True(player.leftPunch);
		Assert.False(player.leftGrab);
		
		// Holding the button with Action for twelve more frames grabs and lifts, and releasing it
		// afterwards neither punches nor keeps the grab.
		Run("P1 Right Punch & Grab, P1 Action, *12");
		Assert.True(player.rightGrab);
		Assert.True(player.rightLift);
		Run("");
		Assert.False(player.rightPunch);
		Assert.False(player.rightGrab);
	}
	
	[Fact]
	public void StunnedOrDeadFighterTakesNoInputAndForceRampsBack () {
		Run("P1 Left Punch & Grab, *12");
		Run("set Player 0 state Stunned");
		// Once Stunned, the fighter takes no input: direction stays zero, no grab is made and
		// applyedForce falls to 0.
		Run("P1 Vertical=1, P1 Left Punch & Grab");
		Assert.Equal(Vector3.zero, player.direction);
		Assert.False(player.leftGrab);
		Assert.Equal(0, player.applyedForce);
		
		Run("set Player 0 state Dead");
		Run("P1 Jump");
		Assert.Equal(Player.State.Dead, player.state);
		// Dead ignores Jump and drops the "Player" tag that a living fighter carries.
		Assert.Equal("Untagged", player.tag);
		
		Run("set Player 0 state Standing");
		Run("*4");
		// The force ramps back at 10 per second: four frames × 0.02 × 10 = 0.8, checked to three
		// places.
		Assert.Equal(4 * 0.02f * 10, player.applyedForce, 3);
	}
	
	[Fact]
	public void LoadFindsThePartsReparentsBodiesIgnoresPairsAndColours () {
		Run("");
		Assert.Equal(17, player.part.Count);
		Assert.Equal(player.transform, player.part["ball"].parent);
		Assert.Equal(player.part["chest"], player.part["targetFinder"].parent);
		Assert.True(Physics.GetIgnoreCollision(player.part["groin"].collider, player.part["rightThigh"].collider));
		Assert.False(Physics.GetIgnoreCollision(player.part["head"].collider, player.part["chest"].collider));
		Assert.Equal(Color.red, player.renderer.material.color);
		Assert.Equal("Player", player.tag);
		Assert.Equal(new Color(1, 0, 0, 0.8f), manager.guiTextColor[0]);
	}
	
	[Fact]
	public void LoadRemovesAFighterBeyondTotalPlayersOrWithoutPoints () {
		GameObject ball = GameObject.Find("Player 1/ball");
		Run("set Scene Manager totalPlayers 1");
		Run("");
		Assert.Null(GameObject.Find("Player 1"));
		// The ball was fetched before the first frame so its removal along with its fighter can be
		// checked.
		Assert.True(ball == null);
		Assert.NotNull(GameObject.Find("Player 0"));
		
		Engine.Reset();
		Engine.Load(Program.Build);
		// With score 0 set before the first frame, the fighter is removed, yet its GUI colour is
		// still assigned.
		manager.score[0] = 0;
		Run("");
		Assert.Null(GameObject.Find("Player 0"));
		Assert.Equal(new Color(1, 0, 0, 0.8f), manager.guiTextColor[0]);
	}
	
	[Fact]
	public void MovementStandsThenRunsThroughTheSixLimbPositionsRollingTheBall () {
		Run("");
		Assert.Equal(Player.State.Standing, player.state);
		// A standing fighter's chest gets 80 upward.
		Assert.Equal(80, Body("Player 0/chest").velocity.y, 3);
		
		Run("P1 Vertical=1");
		// Hips are sampled after one running frame so that the next frame's change holds only that
		// frame's turn: 2 × 800 × √0.5 ≈ 1131.4, to one place.
		float hips = Body("Player 0/hips").angularVelocity.x;
		Run("P1 Vertical=1");
		Assert.Equal(Player.State.Running, player.state);
		Assert.Equal(20, Body("Player 0/ball").angularVelocity.x, 3);
		Assert.False(Body("Player 0/ball").freezeRotation);
		// Chest and hips turn with ten times the force.
		Assert.Equal(2 * 800 * System.MathF.Sqrt(0.5f), Body("Player 0/hips").angularVelocity.x - hips, 1);
		
		Movement movement = Get<Movement>("Player 0");
		var seen = new HashSet<int>();
		for (int i = 0; i < 50; i++) {
			Run("P1 Vertical=1");
			seen.Add(movement.leftLimbPosition);
			// The right limb always stays three positions after the left, wrapped at six: left 4
			// gives right 1.
			Assert.Equal((movement.leftLimbPosition + 3) % 6, movement.rightLimbPosition);
		}
		Assert.Equal(6, seen.Count);
	}
	
	[Fact]
	public void JumpPushesFromTheChargeCurlsReachesThenFallsAndLands () {
		// The charge fills in 0.2 s.
		Run("*10");
		Run("P1 Jump");
		Assert.Equal(Player.State.Jumping, player.state);
		// These are sampled before the next frame so the checks below measure one frame's push.
		float up = Body("Player 0/chest").velocity.y, hips = Body("Player 0/hips").angularVelocity.x;
		Vector3 hand = Body("Player 0/leftHand").velocity;
		Run("P1 Vertical=1");
		// The charge of 30 and the straightening force of 80 (and a little from reaching).
		Assert.Equal(110, Body("Player 0/chest").velocity.y - up, 0);
		Assert.Equal(-20, Body("Player 0/leftThigh").angularVelocity.x, 3);
		Assert.Equal(1600, Body("Player 0/hips").angularVelocity.x - hips, 1);
		// Reaching for Player 1.
		Assert.True((Body("Player 0/leftHand").velocity - hand).x > 1);
		float forward = Body("Player 0/chest").velocity.z;
		Run("");
		// The next frame adds 3 to forward speed.
		Assert.Equal(3, Body("Player 0/chest").velocity.z - forward, 3);
		
		var states = new List<Player.State>();
		for (int i = 0; i < 30; i++) {
			Run("");
			// Only changes are recorded, so the list shows the order of states, not how long each
			// lasted.
			if (states.LastOrDefault() != player.state)
				states.Add(player.state);
		}
		Assert.Equal(new[] { Player.State.Jumping, Player.State.Falling, Player.State.Standing }, states);
	}
	
	[Fact]
	public void FallingLastsWhileTheGroundIsOutOfReach () {
		Run("");
		Run("P1 Jump");
		Run("*26");
		Assert.Equal(Player.State.Falling, player.state);
		// With the ball lifted 5 out of reach, the fighter stays Falling; once it is lowered, one
		// frame lands it.
		player.part["ball"].position += Vector3.up * 5;
		Run("*5");
		Assert.Equal(Player.State.Falling, player.state);
		player.part["ball"].position -= Vector3.up * 5;
		Run("");
		Assert.Equal(Player.State.Standing, player.state);
	}
	
	[Fact]
	public void HealthTakesDamageBlinksHurtsAndRegenerates () {
		Run("");
		health.TakeDamage(Punch, 10, false);
		Assert.Equal(90, health.health, 3);
		Assert.Contains("PlayOneShot hurt", output.ToString());
		Assert.Contains("PlayOneShot punch", output.ToString());
		Run("");
		Assert.False(Get<Renderer>("Player 0/head/eyes").enabled);
		Run("*5");
		Assert.True(Get<Renderer>("Player 0/head/eyes").enabled);
		// Regeneration at 6 per second over five frames: 90 + 6 × 0.02 × 5 = 90.6.
		Assert.Equal(90 + 6 * 0.02f * 5, health.health, 3);
		
		health.TakeDamage(Punch, 10, true);
		// With the last argument true, the same 10-point hit costs 20: 90.6 − 20 = 70.6.
		Assert.Equal(70.6f, health.health, 3);
	}
	
	[Fact]
	public void BothHurtSoundsPlayOverRepeatedLightHits () {
		Run("");
		for (int i = 0; i < 20; i++) {
			health.TakeDamage(Punch, 1, false);
			Run("*100");
		}
		Assert.Contains("PlayOneShot hurt 1", output.ToString());
		Assert.Contains("PlayOneShot hurt 2", output.ToString());
	}
	
	[Fact]
	public void HeavyHitStunsUntilTheTimerRunsOut () {
		Run("");
		health.TakeDamage(Punch, 25, false);
		Assert.Contains("PlayOneShot stun", output.ToString());
		Run("");
		Assert.Equal(Player.State.Stunned, player.state);
		// The stun outlasts 120 more frames and has ended within 10 after that.
		Run("*120");
		Assert.Equal(Player.State.Stunned, player.state);
		Run("*10");
		Assert.Equal(Player.State.Standing, player.state);
	}
	
	[Fact]
	public void ZeroHealthStunsAFighterThatCannotDie () {
		Run("set Player 0 canDie false");
		Run("");
		health.TakeDamage(Punch, 150, false);
		Run("");
		Assert.Equal(Player.State.Stunned, player.state);
		// Score starts at 3 and stays there when a fighter that cannot die hits zero health.
		Assert.Equal(3, manager.score[0]);
	}
	
	[Fact]
	public void KillingBlowCostsOnePointOnceAndTheTargetIsLost () {
		Run("");
		Assert.Equal("Player 1", Get<Targeting>("Player 0/chest/targetFinder").grabTarget.name);
		Assert.Equal("Player 0", Get<Targeting>("Player 1/chest/targetFinder").grabTarget.name);
		
		health.TakeDamage(Punch, 150, false);
		// A second killing blow changes nothing more: the score goes from 3 to 2 once, and the
		// split count shows the death sound printed once.
		health.TakeDamage(Punch, 150, false);
		Assert.Equal(Player.State.Dead, player.state);
		Assert.Equal(2, manager.score[0]);
		Assert.Equal(1, output.ToString().Split("PlayOneShot death").Length - 1);
		Run("*2");
		Assert.Equal(0, health.health);
		Assert.Null(Get<Targeting>("Player 1/chest/targetFinder").grabTarget);
	}
	
	[Fact]
	public void TargetingKeepsOnlyAFighterInReach () {
		// Moving the other fighter 5 to the side takes it out of the target finder's reach.
		GameObject.Find("Player 1").transform.position += Vector3.right * 5;
		Run("");
		Assert.Null(Get<Targeting>("Player 0/chest/targetFinder").grabTarget);
	}
}
