using UnityEngine;

/// <summary>
/// Drives a ragdoll from named child rigidbodies: holds three torso parts at their start heights,
/// steps the limbs through four poses while walking, and jumps.
/// </summary>
[System.Serializable]
public class playerControllerExample1 : MonoBehaviour {
	float targetHeightHead;
	float targetHeightBodyUpper;
	float targetHeightBodyLower;
	Transform head;
	Transform bodyUpper;
	Transform bodyLower;
	Transform leftArmUpper;
	Transform leftArmLower;
	Transform leftHand;
	Transform rightArmUpper;
	Transform rightArmLower;
	Transform rightHand;
	Transform leftLegUpper;
	Transform leftLegLower;
	Transform leftFoot;
	Transform leftToe;
	Transform rightLegUpper;
	Transform rightLegLower;
	Transform rightFoot;
	Transform rightToe;
	Vector3 forwardDirection;
	Vector3 targetDirection;
	float walkCycleTimer;
	int leftLimbPosition;
	/// <summary>
	/// Starting two poses apart keeps the right limbs half a cycle out of phase with the left ones.
	/// </summary>
	int rightLimbPosition = 2;
	
	/// <summary>
	/// Only Stand writes this, so it keeps its last value while neither leg is attached.
	/// </summary>
	bool onGround;
	
	// The press is read each frame in Update and used by the next physics step.
	bool jumpPressed;
	
	[HideInInspector]
	public bool detachedHead;
	[HideInInspector]
	public bool detachedBodyUpper;
	[HideInInspector]
	public bool detachedLeftLeg;
	[HideInInspector]
	public bool detachedRightLeg;

	// Use this for initialization
	//I don't want to list all the body parts, by setting global transforms for all of them I can address them by calling head or bodyLower in the code,
	//The head, bodyUpper and bodyLower are targeted later to find the ground, but I don't want to target the whole body,
	// because you need to be able to climb crevices.
	void Start () {
		// Find with a plain name searches direct children only; a renamed or nested part comes
		// back null and fails where it is first used.
		head = this.transform.Find("head");
		bodyUpper = this.transform.Find("body_upper");
		bodyLower = this.transform.Find("body_lower");
		leftArmUpper = this.transform.Find("left_arm_upper");
		leftArmLower = this.transform.Find("left_arm_lower");
		leftHand = this.transform.Find("left_hand");
		rightArmUpper = this.transform.Find("right_arm_upper");
		rightArmLower = this.transform.Find("right_arm_lower");
		rightHand = this.transform.Find("right_hand");
		leftLegUpper = this.transform.Find("left_leg_upper");
		leftLegLower = this.transform.Find("left_leg_lower");
		leftFoot = this.transform.Find("left_foot");
		leftToe = this.transform.Find("left_toe");
		rightLegUpper = this.transform.Find("right_leg_upper");
		rightLegLower = this.transform.Find("right_leg_lower");
		rightFoot = this.transform.Find("right_foot");
		rightToe = this.transform.Find("right_toe");
		
		// Straight-line distance from the root pivot to each part. Stand compares it with the ray
		// distance from the part down to the ground, so the root pivot stands in for ground level.
		// A sideways offset also adds to it.
		targetHeightHead = Vector3.Distance(transform.position, head.position);
		targetHeightBodyUpper = Vector3.Distance(transform.position, bodyUpper.position);
		targetHeightBodyLower = Vector3.Distance(transform.position, bodyLower.position);
	}
	
	void Update () {
		if (Input.GetButtonDown("Jump"))
			jumpPressed = true;
	}
	
	/// <summary>
	/// Upright forces run only while at least one leg is attached, and they nest so a part is held
	/// up only if every part below it is attached. Jumping uses the same gating.
	/// </summary>
	void FixedUpdate () {
		//The player's limbs need to be still if he's not moving, and they need to move if they are detached, therefore this if-statement
		if (!detachedLeftLeg || !detachedRightLeg) {
			//I pass on the targetHeight I set in my start function to the Stand function
			Stand(bodyLower, targetHeightBodyLower);
			if (!detachedBodyUpper) {
				Stand(bodyUpper, targetHeightBodyUpper);
				if (!detachedHead) {
					Stand(head, targetHeightHead);
				}
			}
		}
		
		//Horizontal and vertical axes, are arrow up, down, left, right, horizontal is left and right, and vertical is up and down
		if ((Input.GetAxis("Horizontal") != 0 && onGround) || (Input.GetAxis("Vertical") != 0 && onGround)) {
			//I create a Vector3 that follows the forces, and later apply them to make the player move in a directiona
			targetDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			//I multiply this vector so it can apply a greater force
			targetDirection *= 1000;
			//Then I apply forces to the player, applying them in one direction, and then setting them back. That way he won't spin in a direction, just move horizontally
			forwardDirection = head.transform.forward;
			// Each pair sums to zero linear impulse. What remains is a turning impulse from the
			// two different application points.
			head.rigidbody.AddForceAtPosition(targetDirection, forwardDirection, ForceMode.Impulse);
			head.rigidbody.AddForceAtPosition(-targetDirection, -forwardDirection, ForceMode.Impulse);
			
			forwardDirection = bodyUpper.transform.forward;
			bodyUpper.rigidbody.AddForceAtPosition(targetDirection, forwardDirection, ForceMode.Impulse);
			bodyUpper.rigidbody.AddForceAtPosition(-targetDirection, -forwardDirection, ForceMode.Impulse);
			
			forwardDirection = bodyLower.transform.forward;
			bodyLower.rigidbody.AddForceAtPosition(targetDirection, forwardDirection, ForceMode.Impulse);
			bodyLower.rigidbody.AddForceAtPosition(-targetDirection, -forwardDirection, ForceMode.Impulse);
			
			if (!detachedBodyUpper) {
				bodyUpper.rigidbody.AddRelativeForce(new Vector3(0,0,5), ForceMode.Impulse);
				bodyLower.rigidbody.AddRelativeForce(new Vector3(0,0,-5), ForceMode.Impulse);
			}
			
			//walkCycleTimer is the timer that decides when the limbs move to their next position
			if (walkCycleTimer > 0) {
				// Time.deltaTime is the fixed step here. For example, 0.02 s gives 10 physics
				// steps per pose and 0.8 s for the whole four-pose cycle.
				walkCycleTimer -= Time.deltaTime;
			} else {
				//if the walkCycleTimer is <= 0 then set it to 0.2 seconds, and move the limbs to the next position in the sequence
				walkCycleTimer = 0.2f;
				// A zero timer advances at once, so the first walking step already moves the poses
				// from 0 and 2 to 1 and 3.
				leftLimbPosition++;
				rightLimbPosition++;
			}
			
			//if the limb positions exceed their bounds then ignore it and set it to zero
			if (leftLimbPosition >= 4) {
				// Positions rise by one at a time, so wrapping at 4 keeps them in 0..3, the only
				// poses MoveLimbs handles.
				leftLimbPosition = 0;
			}
			if (rightLimbPosition >= 4) {
				rightLimbPosition = 0;
			}
			
			//Then move the limbs
			MoveLimbs(leftArmUpper, leftArmLower, leftLegUpper, leftLegLower, leftFoot, leftToe, leftLimbPosition);
			MoveLimbs(rightArmUpper, rightArmLower, rightLegUpper, rightLegLower, rightFoot, rightToe, rightLimbPosition);
		} else { //If the horizontal axis is zero then apply these, this will stop the player
			// targetDirection is not cleared when input stops, so these pairs reuse the last
			// walking or airborne direction.
			forwardDirection = head.transform.forward;
			head.rigidbody.AddForceAtPosition(targetDirection, forwardDirection, ForceMode.Impulse);
			head.rigidbody.AddForceAtPosition(-targetDirection, -forwardDirection, ForceMode.Impulse);
			
			forwardDirection = bodyUpper.transform.forward;
			bodyUpper.rigidbody.AddForceAtPosition(targetDirection, forwardDirection, ForceMode.Impulse);
			bodyUpper.rigidbody.AddForceAtPosition(-targetDirection, -forwardDirection, ForceMode.Impulse);
			
			forwardDirection = bodyLower.transform.forward;
			bodyLower.rigidbody.AddForceAtPosition(targetDirection, forwardDirection, ForceMode.Impulse);
			bodyLower.rigidbody.AddForceAtPosition(-targetDirection, -forwardDirection, ForceMode.Impulse);
			
			if (!detachedHead && !detachedBodyUpper) {
				// This stretches the torso between head and lower body, and only while both head
				// and upper body are attached.
				head.rigidbody.AddForce(Vector3.up * 2, ForceMode.Impulse);
				bodyLower.rigidbody.AddForce(Vector3.down * 2, ForceMode.Impulse);
			}
			
			//This applies a force to make the limbs move to the first position
			if (!detachedLeftLeg && onGround) {
				leftLegUpper.rigidbody.AddForce(Vector3.up * 2, ForceMode.Impulse);
				leftFoot.rigidbody.AddForce(Vector3.down * 4, ForceMode.Impulse);
			}
			if (!detachedRightLeg && onGround) {
				rightLegUpper.rigidbody.AddForce(Vector3.up * 2, ForceMode.Impulse);
				rightFoot.rigidbody.AddForce(Vector3.down * 4, ForceMode.Impulse);
			}
		}
		
		//Jumping, if player presses spacebar, or presses down on joystick
		//calls jump function for each of the major body parts, passes targetHeight var to them
		if (jumpPressed) {
			jumpPressed = false;
			if (!detachedLeftLeg || !detachedRightLeg) {
				Jump(bodyLower, targetHeightBodyLower);
				if (!detachedBodyUpper) {
					Jump(bodyUpper, targetHeightBodyUpper);
					if (!detachedHead) {
						Jump(head, targetHeightHead);
					}
				}
			}
		}
		
		//if he's in the air...
		if (!onGround) {
			//keep pushing him in the direction he was pushing from the air
			//won't function if bodyUpper is detached
			if (!detachedBodyUpper) {
				// onGround was refreshed by Stand at the top of this step, unless no leg is
				// attached.
				if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0) {
					// Unscaled here, and the push is held to 1 long, so full input gives an impulse
					// of 2 per physics step. With no input the previous direction is kept; one kept
					// from walking is scaled by 1000, and pushes 2 as well.
					targetDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
				}
				bodyUpper.rigidbody.AddForce((targetDirection.magnitude > 1 ? targetDirection.normalized : targetDirection) * 2, ForceMode.Impulse);
			}
			
			//change his legs position if he's in the air, so they're not straight
			if (!detachedLeftLeg) {
				leftLegLower.rigidbody.AddRelativeTorque(new Vector3(1, 0, 0), ForceMode.Impulse);
				leftLegUpper.rigidbody.AddRelativeTorque(new Vector3(-1, 0, 0), ForceMode.Impulse);
				leftFoot.rigidbody.AddRelativeTorque(new Vector3(-1, 0, 0), ForceMode.Impulse);
			}
			if (!detachedRightLeg) {
				rightLegLower.rigidbody.AddRelativeTorque(new Vector3(1, 0, 0), ForceMode.Impulse);
				rightLegUpper.rigidbody.AddRelativeTorque(new Vector3(-1, 0, 0), ForceMode.Impulse);
				rightFoot.rigidbody.AddRelativeTorque(new Vector3(-1, 0, 0), ForceMode.Impulse);
			}
		}
	}
	
	//Function that applies a rotation force in one direction OR the other, so the limbs would appear to move 
	void MoveLimbs (Transform armUpper, Transform armLower, Transform legUpper, Transform legLower, Transform foot, Transform toe, int walkCyclePosition) {
		// Each of poses 0 to 3 applies one set of impulses, and any other value does nothing. Arms
		// are told apart by object name, with mirrored y and z torques, so a renamed arm gets no
		// upper-arm torque.
		switch (walkCyclePosition) {
		case 0:
			legUpper.rigidbody.AddRelativeTorque(new Vector3(-4,0,0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeTorque(new Vector3(4,0,0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeForce(new Vector3(0,4,0), ForceMode.Impulse);
			
			foot.rigidbody.AddRelativeTorque(new Vector3(-1,0,0), ForceMode.Impulse);
			toe.rigidbody.AddRelativeTorque(new Vector3(-1, 0, 0), ForceMode.Impulse);
			
			if (armUpper.name == "left_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(1,-1,-1), ForceMode.Impulse);
			}
			if (armUpper.name == "right_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(1,1,1), ForceMode.Impulse);
			}
			armLower.rigidbody.AddRelativeTorque(new Vector3(4,0,0), ForceMode.Impulse);
			break;
		case 1:
			legUpper.rigidbody.AddRelativeTorque(new Vector3(-4,0,0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeTorque(new Vector3(-4,0,0), ForceMode.Impulse);
			legLower.rigidbody.AddForce(new Vector3(0,1,0), ForceMode.Impulse);
			
			foot.rigidbody.AddRelativeTorque(-new Vector3(1,0,0), ForceMode.Impulse);
			toe.rigidbody.AddRelativeTorque(-new Vector3 (1, 0, 0), ForceMode.Impulse);
			
			if (armUpper.name == "left_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(1,-1,-1), ForceMode.Impulse);
			}
			if (armUpper.name == "right_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(1,1,1), ForceMode.Impulse);
			}
			armLower.rigidbody.AddRelativeTorque(new Vector3(4,0,0), ForceMode.Impulse);
			break;
		case 2:
			legUpper.rigidbody.AddRelativeTorque(new Vector3(1, 0, 0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeTorque(new Vector3(-1,0,0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeForce(new Vector3(0,-1,0), ForceMode.Impulse);
			
			foot.rigidbody.AddRelativeTorque(new Vector3(1,0,0), ForceMode.Impulse);
			toe.rigidbody.AddRelativeTorque(new Vector3(-1,0,0), ForceMode.Impulse);
			
			if (armUpper.name == "left_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(-1,-1,-1), ForceMode.Impulse);
			}
			if (armUpper.name == "right_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(-1,1,1), ForceMode.Impulse);
			}
			armLower.rigidbody.AddRelativeTorque(new Vector3(-4,0,0), ForceMode.Impulse);
			break;
		case 3:
			legUpper.rigidbody.AddRelativeTorque(new Vector3(1, 0, 0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeTorque(new Vector3(1,0,0), ForceMode.Impulse);
			legLower.rigidbody.AddRelativeForce(new Vector3(0,-1,0), ForceMode.Impulse);
			
			foot.rigidbody.AddRelativeTorque(new Vector3(4,0,0), ForceMode.Impulse);
			toe.rigidbody.AddRelativeTorque(new Vector3 (4, 0, 0), ForceMode.Impulse);
			
			if (armUpper.name == "left_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(-1,-1,-1), ForceMode.Impulse);
			}
			if (armUpper.name == "right_arm_upper") {
				armUpper.rigidbody.AddRelativeTorque(new Vector3(-1,1,1), ForceMode.Impulse);
			}
			armLower.rigidbody.AddRelativeTorque(new Vector3(-4,0,0), ForceMode.Impulse);
			break;
		}
	}
	
	//The stand function takes the targetHeight from the body part and applies a force until the distance from the ground is reached
	//This makes all the limbs stand at a certain distance from the ground by applying forces to them
	void Stand (Transform targetPart, float targetHeight) {
		// Pushes up by 10 each step while the ground is nearer than the target. onGround turns
		// true then and false only beyond target + 0.1. It is unchanged in between or on a miss,
		// so the last part tested wins. With target 1.0: 0.9 gives true, 1.05 leaves it, 1.2 gives
		// false.
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(targetPart.position, -Vector3.up, out hit)) {
			if (hit.distance < targetHeight && hit.distance > 0) {
				targetPart.rigidbody.AddForce(Vector3.up * 10, ForceMode.Impulse);
				onGround = true;
			} else if (hit.distance > targetHeight + 0.1f) {
				onGround = false;
			}
		}
	}
	
	//If the player jumps...
	void Jump (Transform targetPart, float targetHeight) {
		// This allows 0.2 more than the target, wider than Stand's ground test, so a part slightly
		// off the ground can still jump. The 80 impulse is eight times the standing push.
		RaycastHit hit = new RaycastHit();
		//Raycast from the position of the target limb, down
		if (Physics.Raycast(targetPart.position, -Vector3.up, out hit)) {
			//If the target hits the ground, and the ground is less than 0.2 units below the target height
			if (hit.distance < targetHeight + 0.2f && hit.distance > 0) {
				//Cause the targetPart to accelerate upwards at a rate of eighty
				targetPart.rigidbody.AddForce(Vector3.up * 80, ForceMode.Impulse);
			}
		}
	}
}
