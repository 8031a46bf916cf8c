/*
 * Exercises the older scene through `Run` lines, including `hit <part> with <object> at <speed>`
 * collisions and `click`. It covers the Actor's health-scaled movement, jumping, damage, water,
 * balance, debug keys and hand grabbing. It also covers the boss's volleys, the restart button,
 * the test script and the ragdoll's walk cycle. Many expected numbers trace per-frame
 * regeneration: health 50 becomes 50.8 after one frame.
 */
using UnityEngine;
using Xunit;

// The first version: the Actor and the scripts beside it, in the example's scene.
public class FirstPartTests : Scene {
	
	Actor actor => Get<Actor>("Actor");
	Rigidbody Body (string name) => Get<Rigidbody>(name);
	
	[Fact]
	public void ActorRunsOnTheGroundAndIsPushedInTheAirByHealthScaledForces () {
		Run("set Actor currentHealth 50");
		Run("Keyboard_YAxis_1=1");
		// 50 + one frame's regeneration, as a share of 100.
		Assert.Equal(101.6f, Body("Actor/Ball").angularVelocity.x, 3);
		Assert.Equal(12.7f, Body("Actor/Head").velocity.y, 3);
		Assert.Equal(-12.7f, Body("Actor/Body Lower Collider").velocity.y, 3);
		
		Run("set Actor onGround false");
		Run("Keyboard_XAxis_1=1");
		Assert.True(Body("Actor/Ball").freezeRotation);
		// In the air, the ball's rotation is frozen and the upper body is pushed 2 sideways.
		Assert.Equal(2, Body("Actor/Body Upper Collider").velocity.x, 3);
	}
	
	[Fact]
	public void ActorJumpsOffTheGroundThenAQuarterInWaterAfterTheLock () {
		// A press is used by the next physics step.
		Run("A_1");
		Run("");
		Assert.Equal(300, Body("Actor/Body Upper Collider").velocity.y, 3);
		Assert.False(actor.onGround);
		
		Run("set Actor inWater true");
		Run("A_1");
		Run("");
		// A press right after the water jump adds nothing; five frames later a jump pushes 375 =
		// 300 + 300 / 4.
		Assert.Equal(300, Body("Actor/Body Upper Collider").velocity.y, 3);
		Run("*5");
		Run("A_1");
		Run("");
		Assert.Equal(375, Body("Actor/Body Upper Collider").velocity.y, 3);
	}
	
	[Fact]
	public void HeadHitCountsDoubleKnocksOutFlashesAndHurts () {
		Run("hit Actor/Head with Bullet at 40");
		// A body hit at speed 40 costs 22.5 (100 → 77.5 below) and a head hit costs twice that:
		// 100 − 45 = 55.
		Assert.Equal(55, actor.currentHealth, 3);
		Assert.True(actor.unconscious);
		Assert.Equal(0.75f, actor.head.renderer.material.color.r, 3);
		Run("*5");
		// The red channel starts at 0.75 and reaches 0.5 after five frames.
		Assert.Equal(0.5f, actor.head.renderer.material.color.r, 3);
		Assert.Contains("PlayOneShot hurt", output.ToString());
		Run("*150");
		Assert.False(actor.unconscious);
	}
	
	[Fact]
	public void BodyHitsCountOnceAndSlowOrLightHitsDoNothing () {
		// Speeds 25 and 15 are too slow, and hits from a fighter's ball or the ground do no
		// damage.
		Run("hit Actor/Ball with Bullet at 25");
		Run("hit Actor/Head with Bullet at 15");
		Run("hit Actor/Head with Player 0/ball at 100");
		Run("hit Actor/Head with Ground at 100");
		Assert.Equal(100, actor.currentHealth);
		Assert.DoesNotContain("Exception", output.ToString());
		Assert.False(actor.unconscious);
		
		Run("hit Actor/Ball with Bullet at 40");
		Assert.Equal(77.5f, actor.currentHealth, 3);
		Assert.True(actor.unconscious);
		Assert.Equal(0.75f, actor.body.renderer.material.color.r, 3);
	}
	
	[Fact]
	public void DeathTurnsGreyAndPlaysTheDeathSound () {
		Run("set Actor currentHealth -1");
		Run("hit Actor/Body Upper Collider with Bullet at 1");
		Assert.True(actor.dead);
		// Health below zero is set to 0 at death, and the parts turn (0, 0, 0, 0).
		Assert.Equal(0, actor.currentHealth);
		Assert.Equal(new Color(0, 0, 0, 0), actor.leftHand.renderer.material.color);
		Assert.Contains("PlayOneShot death", output.ToString());
	}
	
	[Fact]
	public void ColdWaterHurtsThroughTheWaterTrigger () {
		Run("set Actor currentHealth 50");
		Run("hit Actor/Ball with Water at 0, *10");
		// Ten frames of regeneration, less the five hurts that are due after 0.1 s.
		Assert.Equal(57, actor.currentHealth, 3);
		Assert.Contains("PlayOneShot hurt", output.ToString());
		
		Run("*5");
		Run("set Actor currentHealth 50");
		Run("set Actor waterIsCold false");
		Run("hit Actor/Ball with Water at 0, *10");
		Assert.Equal(58, actor.currentHealth, 3);
	}
	
	[Fact]
	public void LosingBalanceKnocksOut () {
		Run("");
		Assert.True(actor.balanced);
		// Pointing the actor straight up is enough to lose balance.
		actor.transform.LookAt(actor.transform.position + Vector3.up);
		Run("");
		Assert.False(actor.balanced);
		Assert.True(actor.unconscious);
	}
	
	[Fact]
	public void KeysToggleGizmosAndUnconsciousness () {
		Run("1");
		Assert.True(actor.debugMode);
		Assert.True(Get<Grab>("Actor/Left Hand").debugMode);
		Assert.Contains("DrawSphere", output.ToString());
		Run("2");
		Assert.True(actor.unconscious);
		Run("");
		// A second press of 2 after an empty frame wakes the actor again.
		Run("2");
		Assert.False(actor.unconscious);
	}
	
	[Fact]
	public void BackReloadsTheLevel () {
		Run("Back_1");
		Assert.Contains("LoadLevel 0", output.ToString());
	}
	
	[Fact]
	public void HandReachesHingesOntoWhatItTouchesAndLetsGo () {
		Run("X_1");
		Grab left = Get<Grab>("Actor/Left Hand");
		Assert.True(left.grabbing);
		// A held grab button reaches the hand forward at 2.
		Assert.Equal(2, Body("Actor/Left Hand").velocity.z, 3);
		
		Run("X_1, hit Actor/Left Hand with Bullet at 1");
		Assert.True(left.holdingSomething);
		// A hand that touches something while its button is held hinges onto that body; letting go
		// removes the hinge.
		Assert.Equal(Body("Bullet"), left.GetComponent<HingeJoint>().connectedBody);
		Run("");
		Assert.Null(left.GetComponent<HingeJoint>());
		Assert.False(left.grabbing);
		
		Run("B_1, hit Actor/Right Hand with Bullet at 1");
		Assert.NotNull(Get<HingeJoint>("Actor/Right Hand"));
		Run("set Actor unconscious true");
		Run("B_1");
		// Being unconscious drops the hinge even with the button held.
		Assert.Null(Get<HingeJoint>("Actor/Right Hand"));
	}
	
	[Fact]
	public void BossAdvancesAndFiresThreeBulletsEveryOneAndAHalfSecondsWhileVisible () {
		Run("*80");
		GameObject[] bullets = GameObject.FindGameObjectsWithTag("Enemy");
		Assert.Equal(3, bullets.Length);
		Assert.Equal("Bullet(Clone)", bullets[0].name);
		// The boss moves 0.1 a frame from (0, 1, 20), so 8 after 80 frames; volleys of three come
		// 75 frames apart.
		Assert.Equal(80 * 0.1f, Vector3.Distance(new Vector3(0, 1, 20), GameObject.Find("Boss").transform.position), 3);
		Run("*75");
		Assert.Equal(6, GameObject.FindGameObjectsWithTag("Enemy").Length);
		
		// Without the camera the boss fires no more.
		Object.Destroy(GameObject.Find("Main Camera"));
		Run("*80");
		Assert.Equal(6, GameObject.FindGameObjectsWithTag("Enemy").Length);
	}
	
	[Fact]
	public void BossWithoutARendererRemovesItself () {
		// A boss without a renderer is gone within two frames.
		Object.Destroy(GameObject.Find("Boss").renderer);
		Run("*2");
		Assert.Null(GameObject.Find("Boss"));
	}
	
	[Fact]
	public void RestartHidesItsTextAndAClickLoadsTheMainLevel () {
		Run("");
		Assert.False(Get<GUIText>("Reset Text").enabled);
		Run("click Restart");
		Assert.Equal("Main (JS)", Application.loadedLevelName);
	}
	
	[Fact]
	public void TestScriptPrintsTrueWhenTestAIsOneAndTestBZeroOrTwo () {
		Run("");
		// Only the frames with testA 1 and testB 0 or 2 print "true", which gives the count of 2.
		Assert.DoesNotContain("true", output.ToString());
		Run("set Test testB 0");
		Run("");
		Run("set Test testB 2");
		Run("");
		Run("set Test testA 2");
		Run("");
		Assert.Equal(2, output.ToString().Split("true").Length - 1);
	}
	
	/// <summary>
	/// Returns the change in x spin over one `Run` line.
	/// </summary>
	float Turn (string part, string line) {
		float before = Body(part).angularVelocity.x;
		Run(line);
		return Body(part).angularVelocity.x - before;
	}
	
	[Fact]
	public void RagdollStandsWalksThroughFourPosesJumpsAndSteersInTheAir () {
		Run("");
		// Held up at its start heights, the head lifted and the hips held down.
		Assert.Equal(12, Body("Ragdoll/head").velocity.y, 3);
		Assert.Equal(8, Body("Ragdoll/body_lower").velocity.y, 3);
		
		// The left lower leg turns -4, -1, 1 and 4 in poses 1, 2, 3 and 0.
		Assert.Equal(-4, Turn("Ragdoll/left_leg_lower", "Horizontal=1"), 3);
		Run("Horizontal=1, *14");
		Assert.Equal(-1, Turn("Ragdoll/left_leg_lower", "Horizontal=1"), 3);
		Run("Horizontal=1, *10");
		Assert.Equal(1, Turn("Ragdoll/left_leg_lower", "Horizontal=1"), 3);
		Run("Horizontal=1, *10");
		Assert.Equal(4, Turn("Ragdoll/left_leg_lower", "Horizontal=1"), 3);
		
		Run("Jump");
		float up = Body("Ragdoll/body_upper").velocity.y;
		Run("");
		// Jump adds 90 upward on the next frame.
		Assert.Equal(up + 90, Body("Ragdoll/body_upper").velocity.y, 3);
		
		foreach (string part in new[] { "head", "body_upper", "body_lower" })
			GameObject.Find("Ragdoll/" + part).transform.position += Vector3.up;
		// With no input, pushed on in the walking direction as hard as by input.
		float side = Body("Ragdoll/body_upper").velocity.x;
		Run("");
		// Lifted off the ground with no input, the ragdoll is still pushed 2 along x.
		Assert.Equal(side + 2, Body("Ragdoll/body_upper").velocity.x, 3);
		float forward = Body("Ragdoll/body_upper").velocity.z;
		// Legs bent in the air.
		Assert.Equal(1, Turn("Ragdoll/left_leg_lower", "Vertical=-1"), 3);
		Assert.Equal(forward - 2, Body("Ragdoll/body_upper").velocity.z, 3);
	}
}
