/*
 * Drives the ragdoll fighter on the ground. On each physics step where the Player is Standing or
 * Running, FixedUpdate calls Standing when there is no input and Running otherwise, then writes
 * the matching state back; in any other state no force is applied. Standing holds the body
 * upright. Running leans the chest and hips toward the input, walks the legs and arms through a
 * six-position cycle held in leftLimbPosition and rightLimbPosition, and rolls the ball part with
 * torque. In both modes the head turns toward the Targeting grab target when one exists.
 */
using System;
using UnityEngine;

public class Movement : MonoBehaviour {

	public float movementSpeed;
	/// <summary>
	/// Seconds each limb position is held. A position lasts a little over this, because the step
	/// that crosses the limit and the step that resets the timer both count; with 0.1, a full
	/// six-position stride takes a bit more than 0.6 s.
	/// </summary>
	public float animationSpeed = 0.1f;
	
	private Vector3 inputDirection;
	
	/// <summary>
	/// A value of -1 marks a stop, so Running picks a fresh leading leg; otherwise the field holds
	/// the seconds spent in the current limb position.
	/// </summary>
	private float runTimer;
	/// <summary>
	/// Index from 0 to 5 into the cycle read by MoveLeg and MoveArm; the left and right indices are
	/// kept three apart.
	/// </summary>
	public int leftLimbPosition;
	public int rightLimbPosition;
	
	private Player player;
	private Targeting targeting;
	
	void Start () {
		player = this.gameObject.GetComponent<Player>();
		targeting = player.part["targetFinder"].GetComponent<Targeting>();
		player.part["ball"].rigidbody.useConeFriction = true;
		// Caps the ball's spin at movementSpeed radians per second, which limits ground speed.
		player.part["ball"].rigidbody.maxAngularVelocity = movementSpeed;
	}

	void FixedUpdate() {
		
		inputDirection = player.direction;
		
		// Don't allow movement if stunned.
		if(player.state != Player.State.Stunned && player.state != Player.State.Dead){
			// Running.
			if(player.state == Player.State.Standing || player.state == Player.State.Running){
				// runTimer is set to -1 so the next Running call picks a random leading leg.
				if(inputDirection == Vector3.zero){
					Standing();
					player.state = Player.State.Standing;
					runTimer = -1f;
				}
				else{
					Running();
					player.state = Player.State.Running;
				}
			}
		}
	}

	void Standing(){
		// Freeze rotation on the root ball component.
		player.part["ball"].rigidbody.freezeRotation = true;
		// Straight the body.
		Straighten(player.part["chest"], player.part["ball"], Vector3.up, player.applyedForce);
		Straighten(player.part["leftThigh"], player.part["leftLeg"], Vector3.up, player.applyedForce);
		Straighten(player.part["rightThigh"], player.part["rightLeg"], Vector3.up, player.applyedForce);
		
		
		if(targeting.grabTarget != null){
			Vector3 lookToPoint = (targeting.grabTarget.transform.position - player.part["head"].position);
			AlignToVector(player.part["head"], player.part["head"].forward, lookToPoint, player.applyedForce);
		}
	}
	
	void Running(){
		
		// Discrepance betweens speed and input on ground.
		if(player.applyedForce < player.force)
			player.part["ball"].rigidbody.freezeRotation = true;
		
		else
			player.part["ball"].rigidbody.freezeRotation = false;
		
		// Chest and hips align toward down plus input, so the body leans into the run; the head
		// looks along the input, or at the grab target when one exists.
		Vector3 targetPoint = Vector3.down + inputDirection;
		Vector3 lookToPoint = inputDirection;
		
		if(targeting.grabTarget != null){
			lookToPoint = (targeting.grabTarget.transform.position - player.part["head"].position);
		}
		Straighten(player.part["chest"], player.part["ball"], Vector3.up, player.applyedForce);
		AlignToVector(player.part["head"], player.part["head"].forward, lookToPoint, player.applyedForce);
		AlignToVector(player.part["chest"], player.part["chest"].forward, targetPoint, player.applyedForce*10);
		AlignToVector(player.part["hips"], player.part["hips"].forward, targetPoint, player.applyedForce*10);
		
		// Starts running from left or right forward leg position after stopping.
		if(runTimer < 0){
			// The int overload of Random.Range excludes 2, giving 0 or 1; the two legs start three
			// steps apart, half of the six-step cycle.
			int randomLimbPosition = UnityEngine.Random.Range(0, 2);
			// Either branch zeroes runTimer, so the first position is held for a full
			// animationSpeed.
			if(randomLimbPosition == 1){
				leftLimbPosition = 0;
				rightLimbPosition = 3;
				runTimer = 0;
			}
			else{
				leftLimbPosition = 3;
				rightLimbPosition = 0;
				runTimer = 0;
			}		
		}
		
		// Runs in the six cycles of the limb positions.
		if(runTimer < animationSpeed){
			runTimer += Time.deltaTime;
		}
		else{
			// Both indices advance together, which keeps the three-step gap. For example, left 3
			// and right 0 become 4 and 1, then 5 and 2, and then left wraps to 0 while right
			// becomes 3.
			runTimer = 0;
			leftLimbPosition++;
			rightLimbPosition++;
		}
		
		// Wrapping after 5 keeps both indices inside the 0 to 5 range that the switches in MoveLeg
		// and MoveArm handle.
		if(leftLimbPosition >= 6){
			leftLimbPosition = 0;
		}
		if(rightLimbPosition >= 6){
			rightLimbPosition = 0;
		}
		
		// Moves legs and arms based on the current limb position.
		MoveLeg(player.part["chest"], player.part["leftThigh"], player.part["leftLeg"], leftLimbPosition);
		MoveLeg(player.part["chest"], player.part["rightThigh"], player.part["rightLeg"], rightLimbPosition);
		// Each arm is driven by the index of the leg on the same side.
		MoveArm(player.part["chest"], player.part["leftArm"], player.part["leftForarm"], player.part["leftHand"], leftLimbPosition);
		MoveArm(player.part["chest"], player.part["rightArm"], player.part["rightForarm"], player.part["rightHand"], rightLimbPosition);
		
		// Set again on every running step, so a change to movementSpeed takes effect at once.
		player.part["ball"].rigidbody.maxAngularVelocity = movementSpeed;
		
		// Move on the horizontal axis.
		Vector3 rotTargetPoint = new Vector3(inputDirection.z, 0, -inputDirection.x);
		// The torque axis is the input turned a quarter turn in the horizontal plane. Input
		// (0,0,1) gives axis (1,0,0), which rolls the ball toward +z, and input (1,0,0) gives
		// (0,0,-1), which rolls it toward +x.
		player.part["ball"].rigidbody.AddTorque(rotTargetPoint * movementSpeed, ForceMode.Impulse);
	}
	
	void AlignToVector(Transform part, Vector3 axis, Vector3 direction, float applyedForce){
		part.rigidbody.AddForceAtPosition(-axis, direction.normalized * applyedForce, ForceMode.Impulse);
		part.rigidbody.AddForceAtPosition(axis, -direction.normalized * applyedForce, ForceMode.Impulse);
	}
	
	/// <summary>
	/// Equal and opposite impulses pull partA along direction and partB against it, stretching the
	/// pair upright.
	/// </summary>
	void Straighten(Transform partA, Transform partB, Vector3 direction,float applyedForce){
		partA.rigidbody.AddForce(direction * applyedForce, ForceMode.Impulse);
		partB.rigidbody.AddForce(-direction * applyedForce, ForceMode.Impulse);
	}
	
	void MoveLeg(Transform chest, Transform thigh, Transform leg, int position){
		// Positions outside 0 to 5 match no case and leave the leg alone.
		switch(position){
			// Forward.
			case 0: case 1:
				// The forward and backward positions share this thigh alignment and differ only in
				// the sign of the lower leg's axis.
				AlignToVector(thigh, -thigh.up, chest.forward, player.applyedForce);
				AlignToVector(leg, leg.up, chest.forward, player.applyedForce);
				break;
			// Backward
			case 2: case 3:
				AlignToVector(thigh, -thigh.up, chest.forward, player.applyedForce);
				AlignToVector(leg, -leg.up, chest.forward, player.applyedForce);
				break;
			// Extended
			case 4:
				AlignToVector(thigh, thigh.up, chest.up, player.applyedForce);
				AlignToVector(leg, leg.up, chest.up, player.applyedForce);
				// In the extended position the leg is pressed down and the chest pulled down by a
				// quarter of applyedForce; in the stepping position that follows, the chest is
				// lifted by the same amount, so it dips and rises once per cycle for each leg.
				leg.rigidbody.AddForce(Vector3.down * player.applyedForce/10, ForceMode.Impulse);
				chest.rigidbody.AddForce(-Vector3.up * player.applyedForce/4, ForceMode.Impulse);
				break;
			// Stepping	
			case 5:
				AlignToVector(thigh, thigh.up, chest.forward, player.applyedForce);
				AlignToVector(leg, leg.up, chest.forward, player.applyedForce);
				chest.rigidbody.AddForce(Vector3.up * player.applyedForce/4, ForceMode.Impulse);
				break;
		}
		
	}
	
	public void MoveArm(Transform chest, Transform arm, Transform forarm, Transform hand, int position){
		// The chest is aligned on every call, so with both arms it is pushed twice per physics
		// step.
		AlignToVector(chest, chest.up, chest.forward, player.applyedForce);
		// Positions outside 0 to 5 match no case, leaving only the chest alignment above.
		switch(position){
			// Back.
			case 2: case 3:
				AlignToVector(arm, arm.up, -chest.forward, player.applyedForce*10);
				AlignToVector(forarm, forarm.up, chest.forward, player.applyedForce*10);
				// The forearm impulses in every case have a fixed size and do not scale with
				// applyedForce.
				forarm.rigidbody.AddForce(-chest.forward * 2, ForceMode.Impulse);
				break;
			// Sideways.
			case 4: case 5:
				AlignToVector(arm, arm.up, -chest.forward, player.applyedForce*10);
				AlignToVector(forarm, forarm.up, -chest.forward, player.applyedForce*10);
				forarm.rigidbody.AddForce(chest.forward, ForceMode.Impulse);
				break;
			// Forward.		
			case 0: case 1:
				AlignToVector(arm, arm.up, chest.forward, player.applyedForce*10);
				AlignToVector(forarm, forarm.up, -chest.forward, player.applyedForce*10);
				forarm.rigidbody.AddForce(chest.up, ForceMode.Impulse);
				break;
		}
		
		
	}
	
}
