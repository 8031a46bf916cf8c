/*
 * Runs one player's ragdoll fighter by turning input into forces and torques on its body parts and
 * by tracking its health, knockouts and death. Start finds the child body parts by name, and every
 * other method needs those fields. Update reads button presses each frame, and FixedUpdate turns
 * them into motion through BalanceCheck, Health and the JumpCheck coroutine. The Impact coroutines
 * are started from collision code on the body parts; they lower health, flash the hit part, start
 * Knockout and play sounds, and at zero health they darken the figure for good.
 */
using UnityEngine;
using System.Collections;
using System;
using Boo.Lang.Runtime;

[System.Serializable]
public class Actor : MonoBehaviour {
	
	/// <summary>
	/// Zero or below gives this actor no input, movement, jumping or health regeneration; above
	/// zero, the number is appended to every input name, as in "A_1".
	/// </summary>
	public int player;
	
	public float movementSpeed = 200;
	public float jumpStrength = 300;
	
	public float maxHealth = 100;
	/// <summary>
	/// Lowered by the Impact coroutines, raised by Health, and kept between 0 and maxHealth.
	/// </summary>
	public float currentHealth = 100;
	
	public Color normalColor = Color.gray;
	
	public bool unconscious;
	public bool dead;
	/// <summary>
	/// BalanceCheck clears this when the body tips over and sets it again once countdown has run
	/// out.
	/// </summary>
	public bool balanced;
	
	public bool debugMode;
	
	public AudioClip[] hurtSound;
	public AudioClip[] deathSound;
	/// <summary>
	/// Gate that lets MakeSound play at most one clip every 0.1 seconds.
	/// </summary>
	public bool hasTriggered;
	
	[HideInInspector]
	public Transform head;
	[HideInInspector]
	public Transform body;
	[HideInInspector]
	public Transform bodyUpper;
	[HideInInspector]
	public Transform bodyLower;
	[HideInInspector]
	public Transform ball;
	[HideInInspector]
	public Transform leftHand;
	[HideInInspector]
	public Transform rightHand;
	
	/// <summary>
	/// Last stick direction, never longer than 1, and kept after the stick is released, so the
	/// turning impulses keep working toward it.
	/// </summary>
	Vector3 direction;
	
	/// <summary>
	/// This class only clears onGround after a jump; it reads inWater and waterIsCold but never
	/// sets them.
	/// </summary>
	public bool onGround;
	public bool inWater;
	public bool waterIsCold;
	
	public bool canJump = true;
	// The press is read each frame in Update and used by the next physics step.
	bool jumpPressed;
	
	float countdown;
	int knockouts;

	/// <summary>
	/// A missing child leaves a null field that fails on the color lines below.
	/// </summary>
	public void Start () {
		head = transform.Find("Head");
		body = transform.Find("Body");
		bodyUpper = transform.Find("Body Upper Collider");
		bodyLower = transform.Find("Body Lower Collider");
		ball = transform.Find("Ball");
		leftHand = transform.Find("Left Hand");
		rightHand = transform.Find("Right Hand");
		
		head.renderer.material.color = normalColor;
		body.renderer.material.color = normalColor;
		leftHand.renderer.material.color = normalColor;
		rightHand.renderer.material.color = normalColor;
		
		// Raising the spin cap lets the ball reach a higher rolling speed under the torque from
		// FixedUpdate.
		ball.rigidbody.maxAngularVelocity = 30;
	}
	
	public void Update () {
		// Keys 1 and 2 toggle every actor in the scene, whatever its player number.
		if (Input.GetKeyDown("1"))
			debugMode = !debugMode;
		
		if (Input.GetKeyDown("2"))
			unconscious = !unconscious;
		
		if (player > 0) {
			if (Input.GetButtonDown("Back_" + player))
				Application.LoadLevel(Application.loadedLevel);
			if (Input.GetButtonDown("A_" + player))
				jumpPressed = true;
		}
	}
	
	public void FixedUpdate () {
		if (player > 0 && !dead) {
			Health();
			if (!unconscious) {
				BalanceCheck();
				// healthMult is health as a percent: at 50 of 100 it is 50, so movement speed is
				// 200 * 50 / 100 = 100.
				float healthMult = currentHealth / maxHealth * 100;
				float currentMoveSpeed = movementSpeed * healthMult / 100;
				float currentJumpStrength = jumpStrength * healthMult / 50;
				// Jump strength grows twice as fast as health and is capped, so it is full from
				// half health up; at 25 of 100 it is 150.
				if (currentJumpStrength > jumpStrength)
					currentJumpStrength = jumpStrength;
				// Keeps the ragdoll upright: at full health the head gets 25 up and the lower body
				// 25 down on every step.
				head.rigidbody.AddForce(Vector3.up * (healthMult / 4), ForceMode.Impulse);
				bodyLower.rigidbody.AddForce(-Vector3.up * (healthMult / 4), ForceMode.Impulse);
				
				if (Input.GetAxis("L_XAxis_" + player) != 0 || Input.GetAxis("L_YAxis_" + player) != 0 || Input.GetAxis("Keyboard_XAxis_" + player) != 0 || Input.GetAxis("Keyboard_YAxis_" + player) != 0) {
					float xAxis = Input.GetAxis("L_XAxis_" + player) + Input.GetAxis("Keyboard_XAxis_" + player);
					float zAxis = Input.GetAxis("L_YAxis_" + player) + Input.GetAxis("Keyboard_YAxis_" + player);
					direction = new Vector3(xAxis, 0, zAxis);
					
					// Stick and keyboard add together, so (1, 0, 1) of length about 1.41 is cut
					// back to length 1.
					if (direction.magnitude > 1)
						direction = direction.normalized;
					
					if (onGround) {
						ball.rigidbody.freezeRotation = false;
						// Torque (z, 0, -x) is the axis the ball must spin about to roll toward
						// direction, so input along +z spins it about +x.
						ball.rigidbody.AddTorque(new Vector3(direction.z, 0, -direction.x) * currentMoveSpeed, ForceMode.Impulse);
					}
					else {
						// In the air the ball stops spinning, and small pushes on the two body
						// halves give some steering.
						ball.rigidbody.freezeRotation = true;
						bodyUpper.rigidbody.AddForce(direction * 2, ForceMode.Impulse);
						bodyLower.rigidbody.AddForce(direction * 2, ForceMode.Impulse);
					}
				}
				else
					ball.rigidbody.freezeRotation = true;
					
				// Each part gets equal and opposite pushes at opposite points, so the net force is
				// zero and only a turn is left, about forward × direction, which swings the part's
				// forward toward direction.
				head.rigidbody.AddForceAtPosition(direction, head.forward, ForceMode.Impulse);
				bodyUpper.rigidbody.AddForceAtPosition(direction, bodyUpper.forward, ForceMode.Impulse);
				bodyLower.rigidbody.AddForceAtPosition(direction, bodyLower.forward, ForceMode.Impulse);
				
				head.rigidbody.AddForceAtPosition(-direction, -head.forward, ForceMode.Impulse);
				bodyUpper.rigidbody.AddForceAtPosition(-direction, -bodyUpper.forward, ForceMode.Impulse);
				bodyLower.rigidbody.AddForceAtPosition(-direction, -bodyLower.forward, ForceMode.Impulse);
				
				// Started on every physics step, but it does nothing unless a jump was pressed
				// since the previous step.
				StartCoroutine(JumpCheck(currentJumpStrength));
			}
		}
		jumpPressed = false;
	}
	
	public IEnumerator JumpCheck(float currentJumpStrength) {
		if (jumpPressed && canJump) {
			if (onGround) {
				bodyUpper.rigidbody.AddForce(Vector3.up * currentJumpStrength, ForceMode.Impulse);
				onGround = false;
			}
			else if (inWater)
				bodyUpper.rigidbody.AddForce(Vector3.up * (currentJumpStrength / 4), ForceMode.Impulse);
			
			// In water a press gives a quarter-strength lift without ground contact; canJump then
			// blocks another jump for 0.1 seconds.
			canJump = false;
			yield return new WaitForSeconds(0.1f);
			canJump = true;
		}
	}
	
	public IEnumerator Impact(float velocity, float mass, Transform bodyPart) {
		if (!dead && mass > 1) {
			// Velocity 40 against mass 4 gives 20 + 2 = 22 damage.
			float damage = (velocity / 2) + (mass / 2);
			// Head hits count from speed 20 and cost double damage; other parts need speed 30. A
			// head hit at damage 22 costs 44 health and asks for a knockout of Round(3.67) = 4
			// seconds, which Knockout cuts to 3.
			if (velocity >= 20 && bodyPart == head) {
				currentHealth -= (damage * 2);
				if (damage > 12)
					StartCoroutine(Knockout(Mathf.Round(damage / 6)));
				bodyPart.renderer.material.color = normalColor + new Color(0.25f, 0.25f, 0.25f);
				yield return new WaitForSeconds(0.1f);
				bodyPart.renderer.material.color = normalColor;
				StartCoroutine(MakeSound("hurt"));
			}
			else if (velocity >= 30) {
				// A body hit at damage 22 knocks out for Round(2.75) = 3 seconds.
				if (damage > 15)
					StartCoroutine(Knockout(Mathf.Round(damage / 8)));
				currentHealth -= damage;
				// The ball and the upper collider flash the shared Body mesh, since they have no
				// color of their own set in Start.
				if (bodyPart == ball || bodyPart == bodyUpper) {
					body.renderer.material.color = normalColor + new Color(0.25f, 0.25f, 0.25f);
					yield return new WaitForSeconds(0.1f);
					body.renderer.material.color = normalColor;
				}
				else {
					bodyPart.renderer.material.color = normalColor + new Color(0.25f, 0.25f, 0.25f);
					yield return new WaitForSeconds(0.1f);
					bodyPart.renderer.material.color = normalColor;
				}
				StartCoroutine(MakeSound("hurt"));
			}
			
			// Checked after the flash wait, so a hit landing during that wait can still push
			// health below zero first.
			if (currentHealth <= 0) {
				currentHealth = 0;
				dead = true;
				head.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
				body.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
				leftHand.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
				rightHand.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
							
				StartCoroutine(MakeSound("death"));
			}
		}
	}
	
	public IEnumerator MakeSound(string soundType) {
		// No sound plays in water or while the gate from another recent sound is still closed.
		if (!hasTriggered && !inWater) {
			hasTriggered = true;
			switch (soundType) {
			case "death":
				// Random.Range with int bounds leaves out the upper bound, so any clip in the
				// array can be picked.
				head.audio.PlayOneShot(deathSound[UnityEngine.Random.Range(0, deathSound.Length)], 1.0f);
				break;
			case "hurt":
				head.audio.PlayOneShot(hurtSound[UnityEngine.Random.Range(0, hurtSound.Length)], 1.0f);
				break;
			}
			yield return new WaitForSeconds(0.1f);
			hasTriggered = false;
		}
	}
	
	public IEnumerator Impact(string name, Transform bodyPart) {
		// Only cold water hurts: the part flashes and then loses health.
		if (!dead && waterIsCold) {
			if (bodyPart == ball || bodyPart == bodyUpper) {
				body.renderer.material.color = normalColor + new Color(0.25f, 0.25f, 0.25f);
				yield return new WaitForSeconds(0.1f);
				body.renderer.material.color = normalColor;
			}
			else {
				bodyPart.renderer.material.color = normalColor + new Color(0.25f, 0.25f, 0.25f);
				yield return new WaitForSeconds(0.1f);
				bodyPart.renderer.material.color = normalColor;
			}
			
			// Each call drains one frame's share of 10 health per second, taken after the flash's
			// 0.1 second wait.
			currentHealth -= Time.deltaTime * 10;
			StartCoroutine(MakeSound("hurt"));
			
		}	
		// This check runs even when the water is not cold, so a death from another drain is still
		// handled here.
		if (!dead && currentHealth <= 0) {
			currentHealth = 0;
			dead = true;
			head.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
			body.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
			leftHand.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
			rightHand.renderer.material.color = normalColor - new Color(0.5f, 0.5f, 0.5f);
			
			StartCoroutine(MakeSound("death"));
		}
	}
	
	public void Health () {
		// Regenerates 40 health per second, so going from 0 to 100 takes 2.5 seconds; FixedUpdate
		// calls this only while the actor is alive.
		currentHealth += (Time.deltaTime * 40);
		if (currentHealth > maxHealth)
			currentHealth = maxHealth;
	}
	
	public IEnumerator Knockout (float time) {
		// No single knockout lasts longer than 3 seconds.
		if (time > 3)
			time = 3;
		// Only the last knockout still running wakes the actor.
		knockouts++;
		unconscious = true;
		yield return new WaitForSeconds(time);
		knockouts--;
		if (knockouts == 0)
			unconscious = false;
	}
	
	public void BalanceCheck() {
		if (balanced) {
			// For unit vectors, a distance of 0.75 means the body's up axis is tilted about 44
			// degrees from vertical.
			if (Vector3.Distance(Vector3.up, transform.up) > 0.75f) {
				balanced = false;
				// The random knockout is between 0.5 and 2.5 seconds long.
				countdown = UnityEngine.Random.Range(0.5f, 2.5f);
				StartCoroutine(Knockout(countdown));
			}
		}
		if (!balanced) {
			// FixedUpdate skips BalanceCheck while the actor is unconscious, so this countdown
			// only runs once the actor is awake, and the actor cannot tip again until it reaches
			// zero.
			if (countdown > 0)
				countdown -= Time.deltaTime;
			else
				balanced = true;
		}
	}
	
	public void OnDrawGizmos () {
		// Gray marks the points used for the direction pushes; green and red mark each part's
		// front and back.
		if (Application.isPlaying && debugMode) {
			Gizmos.color = Color.gray;
			Gizmos.DrawSphere(head.position + direction, 0.099f);
			Gizmos.DrawSphere(bodyUpper.position + direction, 0.099f);
			Gizmos.DrawSphere(bodyLower.position + direction, 0.099f);
			Gizmos.DrawSphere(head.position + -direction, 0.099f);
			Gizmos.DrawSphere(bodyUpper.position + -direction, 0.099f);
			Gizmos.DrawSphere(bodyLower.position + -direction, 0.099f);
			
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(head.position + head.forward, 0.1f);
			Gizmos.DrawSphere(bodyUpper.position + bodyUpper.forward, 0.1f);
			Gizmos.DrawSphere(bodyLower.position + bodyLower.forward, 0.1f);
			
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(head.position + -head.forward, 0.1f);
			Gizmos.DrawSphere(bodyUpper.position + -bodyUpper.forward, 0.1f);
			Gizmos.DrawSphere(bodyLower.position + -bodyLower.forward, 0.1f);
		}	
	}
}
