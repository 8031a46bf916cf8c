/*
 * Drives a ragdoll fighter through a jump. While the Player is Jumping or Falling, FixedUpdate
 * counts jumpTimer up and calls Jumping for the first fallTime seconds, then Falling. Falling
 * first switches the state to Falling and later to Standing once the ground is close under the
 * ball. Jumping launches the chest in the first 0.1 s, curls the legs, steers in the air, and
 * either reaches the hands toward the Targeting grab target or tucks the arms. Jumping spends the
 * charge in currentJumpStrength and FixedUpdate refills it every step.
 */
using UnityEngine;

public class Jump : MonoBehaviour {
	
	private Vector3 inputDirection;
	
	public float jumpStrength;
	/// <summary>
	/// Charge spent by the launch: Jumping keeps it at 0 or above and FixedUpdate caps it at
	/// jumpStrength.
	/// </summary>
	public float currentJumpStrength;
	/// <summary>
	/// Seconds since the jump began; it only advances in the Jumping or Falling state and is zeroed
	/// in any other state, so every jump starts from 0.
	/// </summary>
	public float jumpTimer;
	
	public float fallTime;
	
	private float airSpeed = 3f;
	private Player player;
	private Targeting targeting;
	
	void Start () {
		player = this.gameObject.GetComponent<Player>();
		targeting = player.part["targetFinder"].GetComponent<Targeting>();
	}
	
	void FixedUpdate() {
		
		inputDirection = player.direction;
		
		// Reset for the jump counter.
		if(player.state == Player.State.Jumping || player.state == Player.State.Falling){
			// For the first fallTime seconds after takeoff the fighter is driven by Jumping;
			// Falling adds nothing.
			if(jumpTimer < fallTime){
				Jumping();
				
			}
			else{
				Falling();
			}
			
			jumpTimer += Time.deltaTime;
		}
		else{
			jumpTimer = 0f;
		}
		
		// Jump strength refills at five times its value per second, so an empty charge reaches
		// full in 0.2 s, then is capped.
		currentJumpStrength += jumpStrength*5 * Time.deltaTime;
		
		if(currentJumpStrength > jumpStrength){
			currentJumpStrength = jumpStrength;
		}
	}
	
	void Jumping(){
		// Add upward force to the chest.
		if(jumpTimer <= 0.1f){
			// The impulse repeats on every physics step of the first 0.1 s, each time with what is
			// left of the charge. With a 0.02 s step, the first push uses the full charge, which
			// drops to 0.2 of jumpStrength and is refilled to 0.3; the second push uses 0.3 and
			// empties the charge; later pushes use only the 0.1 refill.
			player.part["chest"].rigidbody.AddForce(player.part["chest"].up * currentJumpStrength, ForceMode.Impulse);
			currentJumpStrength -= jumpStrength*40 * Time.deltaTime;
			if(currentJumpStrength < 0){
				currentJumpStrength = 0f;
			}
		}
		
		// Frozen so the ball does not spin while airborne.
		player.part["ball"].rigidbody.freezeRotation = true;
		
		// Leaning chest and hips toward down plus input tilts the body into the travel direction;
		// the same vector is reused for air steering below.
		Vector3 targetPoint = Vector3.down + inputDirection;
		Vector3 lookToPoint = inputDirection;
		
		if(targeting.grabTarget != null){
			lookToPoint = (targeting.grabTarget.transform.position - player.part["head"].position);
		}
		
		Straighten(player.part["chest"], player.part["ball"], Vector3.up, player.applyedForce);
		AlignToVector(player.part["head"], player.part["head"].forward, lookToPoint, player.applyedForce);
		AlignToVector(player.part["chest"], player.part["chest"].forward, targetPoint, player.applyedForce*10);
		AlignToVector(player.part["hips"], player.part["hips"].forward, targetPoint, player.applyedForce*10);
		
		// Curl into ball.
		player.part["leftThigh"].rigidbody.AddTorque(-player.part["chest"].right * 20f, ForceMode.Impulse);
		player.part["leftLeg"].rigidbody.AddTorque(player.part["chest"].right, ForceMode.Impulse);
			
		player.part["rightThigh"].rigidbody.AddTorque(-player.part["chest"].right * 20f, ForceMode.Impulse);
		player.part["rightLeg"].rigidbody.AddTorque(player.part["chest"].right, ForceMode.Impulse);
		
		// Infinity stands for no target, so the reach branch is skipped and the tucked branch
		// (angle > 90) runs; the two conditions never hold together.
		float angle = Mathf.Infinity;
		// Let go.
		if(targeting.grabTarget != null){
			Vector3 direction = targeting.grabTarget.renderer.bounds.center - player.part["hips"].renderer.bounds.center;
			// Angle between the hips' up axis and the line to the target's bounds centre, from 0
			// to 180 degrees.
			angle = Vector3.Angle(direction, player.part["hips"].up);
		}

		// Hands reach for the grab target only when it lies within 90 degrees of the hips' up
		// axis; otherwise the arms are tucked forward.
		if(targeting.grabTarget != null && angle <= 90){
			Debug.DrawLine(player.part["head"].renderer.bounds.center, targeting.grabTarget.renderer.bounds.center);
			player.part["leftHand"].rigidbody.AddForce((targeting.grabTarget.renderer.bounds.center - player.part["leftHand"].position).normalized * 2f, ForceMode.Impulse);
			player.part["rightHand"].rigidbody.AddForce((targeting.grabTarget.renderer.bounds.center - player.part["rightHand"].position).normalized * 2f, ForceMode.Impulse);
			// While the hands are pulled toward the target, the chest is pushed away from it with
			// twice the hand impulse.
			player.part["chest"].rigidbody.AddForce(-((targeting.grabTarget.renderer.bounds.center - player.part["chest"].position).normalized) * 4, ForceMode.Impulse);
		}
		
		if(targeting.grabTarget == null || angle > 90){
			Debug.DrawRay(player.part["head"].renderer.bounds.center, Vector3.up);
			player.part["leftHand"].rigidbody.AddForce(player.part["chest"].forward * 2, ForceMode.Impulse);
			player.part["rightHand"].rigidbody.AddForce(player.part["chest"].forward * 2, ForceMode.Impulse);
			// The forearms are pushed apart along the chest's right axis, the left one to the left
			// and the right one to the right.
			player.part["leftForarm"].rigidbody.AddForce(-player.part["chest"].right * 2, ForceMode.Impulse);
			player.part["rightForarm"].rigidbody.AddForce(player.part["chest"].right * 2, ForceMode.Impulse);
			player.part["hips"].rigidbody.AddForce(-player.part["chest"].forward * 4, ForceMode.Impulse);
		}
		
		if(player.direction != Vector3.zero){
			// Air steering only happens with input; because targetPoint has a y of -1, the push
			// also drives the chest down. For example, input (1,0,0) gives an impulse of (3,-3,0).
			player.part["chest"].rigidbody.AddForce(targetPoint * airSpeed, ForceMode.Impulse);
		}
		
	}
	
	void Falling(){
		// Lands once the ground is within the ball's reach below it.
		RaycastHit hit;
		// The first call only changes Jumping to Falling, so the ground check starts on the next
		// physics step.
		if(player.state == Player.State.Jumping){
			player.state = Player.State.Falling;
		}
		else if(Physics.Raycast(player.part["ball"].position, Vector3.down, out hit) && hit.distance <= player.part["ball"].collider.bounds.size.y){
			// The ground counts as reached when the downward ray from the ball hits something no
			// farther than the ball collider's full height; a ray that hits nothing keeps the
			// fighter Falling.
			player.state = Player.State.Standing;
		}
	}
	
	void AlignToVector(Transform part, Vector3 axis, Vector3 direction, float applyedForce){
		part.rigidbody.AddForceAtPosition(-axis, direction.normalized * applyedForce, ForceMode.Impulse);
		part.rigidbody.AddForceAtPosition(axis, -direction.normalized * applyedForce, ForceMode.Impulse);
		
	}
	
	/// <summary>
	/// Equal and opposite impulses pull the two parts apart; with Vector3.up this lifts the chest
	/// while pressing the ball down.
	/// </summary>
	void Straighten(Transform partA, Transform partB, Vector3 direction,float applyedForce){
		partA.rigidbody.AddForce(direction * applyedForce, ForceMode.Impulse);
		partB.rigidbody.AddForce(-direction * applyedForce, ForceMode.Impulse);
	}
}
