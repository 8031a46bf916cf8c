/*
 * Sets up and drives one ragdoll actor. Awake maps named child transforms into the part
 * dictionary, moves rigidbody pieces directly under the root so physics drives them, and turns off
 * collisions between touching body pieces. Start removes the actor if its index is beyond the
 * scene's player count or its score is used up, and sets its GUI colour. Each frame Update reads
 * this actor's buttons through cInput, whose names are prefixed with "P" and the index plus one.
 * While Stunned or Dead it clears all hand, taunt and jump flags instead. The flags, direction and
 * applyedForce are public fields that other components act on. state is also written by Health.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	
	public enum State{
		Standing,
		Running,
		Jumping,
		Falling,
		Stunned,
		Dead
	}
	
	#region Initialization
	// Actor number.
	[Range(0, 9)]
	public int player;
	public string gangName = "None";
	public Color actorColor = Color.gray;
	
	/// <summary>
	/// Filled in Awake. Health relies on the "head" entry.
	/// </summary>
	public Dictionary<string, Transform> part = new Dictionary<string, Transform>();
	#endregion
	
	#region Movement and Control Variables	
	public Vector3 direction;
	public float jumpReset;
	public bool canJump;
	
	// Left and right hand variables.
	public float leftHandTimer;
	public bool leftGrab;
	public bool leftPunch;
	public bool leftLift;
	public bool leftInputDown;
	public float rightHandTimer;
	public bool rightGrab;
	public bool rightPunch;
	public bool rightLift;
	public bool rightInputDown;
	
	public bool taunt;
	
	// Used to ease the force and movement of the actor.
	public float applyedForce;
	public float force = 80f;
	public float punchRetriggerDelay;
	
	// Player state
	public State state;
	#endregion
	
	/// <summary>
	/// Building part here in Awake lets other components' Start methods, such as Health's, use it.
	/// </summary>
	void Awake () {
		applyedForce = force;
		renderer.material.color = actorColor;
		tag = "Player";
		transform.name = "Player " + player;
		
		part["head"] = transform.Find("hips/chest/head");
		part["chest"] = transform.Find("hips/chest");
		part["hips"] = transform.Find("hips");
		part["stomach"] = transform.Find("hips/stomach");
		part["groin"] = transform.Find("hips/groin");
		part["leftArm"] = transform.Find("hips/chest/leftArm");
		part["leftForarm"] = transform.Find("hips/chest/leftArm/leftForarm");
		part["leftHand"] = transform.Find("hips/chest/leftArm/leftForarm/leftHand");
		part["leftThigh"] = transform.Find("hips/leftThigh");
		part["leftLeg"] = transform.Find("hips/leftThigh/leftLeg");
		part["rightArm"] = transform.Find("hips/chest/rightArm");
		part["rightForarm"] = transform.Find("hips/chest/rightArm/rightForarm");
		part["rightHand"] = transform.Find("hips/chest/rightArm/rightForarm/rightHand");
		part["rightThigh"] = transform.Find("hips/rightThigh");
		part["rightLeg"] = transform.Find("hips/rightThigh/rightLeg");
		part["ball"] = transform.Find("hips/ball");
		part["targetFinder"] = transform.Find("hips/chest/targetFinder");
		
		// Only pieces that have a rigidbody are moved under the root and made non-kinematic, so
		// each one moves on its own in the simulation.
		foreach(KeyValuePair<string, Transform> body in part){
			if(body.Value.rigidbody){
				body.Value.parent = transform;
				body.Value.rigidbody.isKinematic = false;
			}
		}
		
		Physics.IgnoreCollision(part["leftForarm"].collider, part["chest"].collider);
		Physics.IgnoreCollision(part["rightForarm"].collider, part["chest"].collider);
		Physics.IgnoreCollision(part["stomach"].collider, part["chest"].collider);
		Physics.IgnoreCollision(part["stomach"].collider, part["hips"].collider);
		Physics.IgnoreCollision(part["stomach"].collider, part["groin"].collider);
		Physics.IgnoreCollision(part["groin"].collider, part["chest"].collider);
		Physics.IgnoreCollision(part["groin"].collider, part["hips"].collider);
		Physics.IgnoreCollision(part["groin"].collider, part["leftThigh"].collider);
		Physics.IgnoreCollision(part["groin"].collider, part["rightThigh"].collider);
	}
	
	void Start () {
		GameObject sceneManagerObj = GameObject.FindWithTag("Scene Manager");
		SceneManager sceneManager = sceneManagerObj.GetComponent<SceneManager>();
		if(player < sceneManager.totalPlayers){
			if(sceneManager.score[player] <= 0){
				// Destroy takes effect at the end of the frame, so the colour line below still
				// runs.
				Destroy(gameObject);
			}
			sceneManager.guiTextColor[player] = new Color(actorColor.r, actorColor.g, actorColor.b, 0.8f);
		}
		else{
			Destroy(gameObject);
		}
	}
	
	void Update () {
		if(state != State.Stunned && state != State.Dead){
			MovementInput();
			JumpInput();
			LeftHandInput();
			RightHandInput();
			TauntInput();
		}
		else{
			leftGrab = false;
			rightGrab = false;
			
			leftLift = false;
			rightLift = false;
			
			leftPunch = false;
			rightPunch = false;
			
			taunt = false;
			
			leftHandTimer = 0;
			rightHandTimer = 0;
			
			canJump = true;
			jumpReset = 0;
		}
		if(state == State.Dead){
			// A dead actor loses the "Player" tag it was given in Awake.
			tag = ("Untagged");
		}
		
		if(state == State.Dead || state == State.Stunned || state == State.Falling){
			applyedForce = 0f;
		}
		else{
			if(applyedForce < force){
				applyedForce += Time.deltaTime * (force/8f);
			}
			if(applyedForce > force){
				applyedForce = force;
			}
		}
		if(punchRetriggerDelay > 0){
			punchRetriggerDelay -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Holding the button longer than 0.2 seconds turns it into a grab. Because the check comes
	/// before the timer is added to, the grab starts the frame after that point. Releasing sooner
	/// punches, if the 0.05 second punch delay shared by both hands has run out.
	/// </summary>
	private void LeftHandInput(){
		if(cInput.GetButton("P" + (player+1) + " Left Punch & Grab")){
			
			leftInputDown = true;
			if(leftHandTimer > 0.2f){
				leftGrab = true;
			}
			leftHandTimer += Time.deltaTime;
			
			if(cInput.GetButton("P" + (player+1) + " Action")){
				leftLift = true;
			}
			else{
				leftLift = false;
			}
		}
		if(cInput.GetButtonUp("P" + (player+1) + " Left Punch & Grab")){
			
			leftInputDown = false;
			
			if(leftHandTimer <= 0.2f && punchRetriggerDelay <= 0){
				leftPunch = true;
				punchRetriggerDelay = 0.05f;
			}
			leftGrab = false;
			leftLift = false;
			leftHandTimer = 0;
		}
	}
	
	/// <summary>
	/// Mirrors LeftHandInput and shares its punch delay.
	/// </summary>
	private void RightHandInput(){
		if(cInput.GetButton("P" + (player+1) + " Right Punch & Grab")){
			
			rightInputDown = true;
			if(rightHandTimer > 0.2f){
				rightGrab = true;
			}
			rightHandTimer += Time.deltaTime;
			
			if(cInput.GetButton("P" + (player+1) + " Action")){
				rightLift = true;
			}
			else{
				rightLift = false;
			}
		}
		if(cInput.GetButtonUp("P" + (player+1) + " Right Punch & Grab")){
			
			rightInputDown = false;
			
			if(rightHandTimer <= 0.2f && punchRetriggerDelay <= 0){
				punchRetriggerDelay = 0.05f;
				rightPunch = true;
			}
			rightGrab = false;
			rightLift = false;
			rightHandTimer = 0;
		}
	}
	
	/// <summary>
	/// Makes movement relative to the camera. The camera's forward direction is flattened, and
	/// right is forward turned 90 degrees: (z, 0, -x), so forward (0,0,1) gives right (1,0,0). A
	/// full diagonal has length √2 and is scaled down to 1, but partial stick input keeps its
	/// smaller length.
	/// </summary>
	private void MovementInput(){
		direction = Vector3.zero;
		if (cInput.GetAxis("P" + (player+1) + " Vertical") != 0 || cInput.GetAxis("P" + (player+1) + " Horizontal") != 0 ) {
			Vector3 cameraForward = Camera.main.transform.TransformDirection(Vector3.forward);
			cameraForward.y = 0;
			cameraForward = cameraForward.normalized;
			Vector3 cameraRight = new Vector3(cameraForward.z, 0, -cameraForward.x);
			
			float vertical = 0;
			float horizontal = 0;
			
			vertical = cInput.GetAxis("P" + (player+1) + " Vertical"); 
			horizontal = cInput.GetAxis("P" + (player+1) + " Horizontal"); 
			

			direction = horizontal * cameraRight + vertical * cameraForward;
			if(direction.sqrMagnitude > 1){
				direction = direction.normalized;
			}
		}
	}
	
	private void TauntInput(){
		if(cInput.GetButton("P" + (player+1) + " Gesture")){
			taunt = true;
		}
		else{
			taunt = false;
		}
	}
	
	private void JumpInput(){
		// A jump needs the 0.2 second lockout to be over, the button held, and the actor Standing
		// or Running. canJump comes back only after the button is released, so holding the button
		// doesn't jump again.
		if(jumpReset <= 0){
			if(cInput.GetButton("P" + (player+1) + " Jump") && canJump){
				// Or running.
				if(state == State.Standing || state == State.Running){
					jumpReset = 0.2f;
					canJump = false;
					state = State.Jumping;
				}
			}
			// You can jump again when you let go of the jump button.
			if(!cInput.GetButton("P" + (player+1) + " Jump")){
				canJump = true;
			}
		}
		
		if(jumpReset > 0){
			jumpReset -= Time.deltaTime;
		}
	}
}
