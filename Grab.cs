/*
 * Controls one hand of the ragdoll. While its button is held, it reaches forward and grabs the
 * first foreign object it touches, holding it with a HingeJoint. Start takes the Actor from the
 * hierarchy root, and FixedUpdate reads that Actor's state and body parts. Releasing the button,
 * or the actor being knocked out or dead, clears the flags and removes the joint. OnCollisionEnter
 * adds a joint only while grabbing is set and nothing is held yet.
 */
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class Grab : MonoBehaviour {
	
	public int player;
	
	Actor actor;
	
	bool unconscious;
	
	public bool grabbing;
	public bool holdingSomething;
	
	public bool debugMode;
	
	public void Start () {
		// The Actor must sit on the root of this hand's hierarchy, and the hand then uses the
		// actor's player number.
		actor = collider.transform.root.GetComponent<Actor>();
		player = actor.player;
	}
	
	public void Update () {
		if (Input.GetKeyDown("1"))
			debugMode = !debugMode;
	}
	
	public void FixedUpdate () {
		// One script serves both hands, and the object's name picks the buttons; a hand with any
		// other name does nothing here.
		if (transform.name == "Left Hand") {
			if (Input.GetButton("X_"+player) || Input.GetButton("LB_"+player)) {
				if (!actor.unconscious || !actor.dead)
					grabbing = true;
				// Reaching pushes the hand forward and the upper body back with equal impulses.
				transform.rigidbody.AddForce(actor.bodyUpper.forward * 2, ForceMode.Impulse);
				actor.bodyUpper.rigidbody.AddForce(-actor.bodyUpper.forward * 2, ForceMode.Impulse);
			}
			else {
				grabbing = false;
				holdingSomething = false;
				Destroy(GetComponent(typeof(HingeJoint)));
			}
			
			// Being knocked out or dead makes the hand let go even while the button is held.
			if (actor.unconscious || actor.dead) {
				grabbing = false;
				holdingSomething = false;
				Destroy(GetComponent(typeof(HingeJoint)));
			}
		}
		
		if (transform.name == "Right Hand") {
			if (Input.GetButton("B_"+player) || Input.GetButton("RB_"+player)) {
				if (!actor.unconscious || !actor.dead)
					grabbing = true;
				transform.rigidbody.AddForce(actor.bodyUpper.forward * 2, ForceMode.Impulse);
				actor.bodyUpper.rigidbody.AddForce(-actor.bodyUpper.forward * 2, ForceMode.Impulse);
			}
			else {
				grabbing = false;
				holdingSomething = false;
				Destroy(GetComponent(typeof(HingeJoint)));
			}
			
			if (actor.unconscious || actor.dead) {
				grabbing = false;
				holdingSomething = false;
				Destroy(GetComponent(typeof(HingeJoint)));
			}
		}
	}
	
	public void OnCollisionEnter(Collision collision) {
		foreach (ContactPoint contact in collision.contacts) {
			// A child collider is rejected if it shares this hand's parent; a root collider is
			// rejected if it is this hand's parent. Either way, the hand won't grab its own actor.
			if (contact.otherCollider.transform.root != contact.otherCollider.transform) {
				if (contact.otherCollider.transform.parent.gameObject != transform.parent.gameObject && grabbing && !holdingSomething) {
					holdingSomething = true;
					HingeJoint joint = gameObject.AddComponent<HingeJoint>();
					// A collider without a rigidbody leaves connectedBody null, and the hinge then
					// holds the hand to the world.
					joint.connectedBody = collision.rigidbody;
					// Only the first valid contact gets a joint, and holdingSomething blocks more
					// joints until the hand lets go.
					return;
				}
			}
			else {
				if (contact.otherCollider.transform != transform.parent && grabbing && !holdingSomething) {
					holdingSomething = true;
					HingeJoint joint = gameObject.AddComponent<HingeJoint>();
					joint.connectedBody = collision.rigidbody;
					return;
				}
			}
		}
	}
	
	public void OnDrawGizmos () {
		if (Application.isPlaying && debugMode) {
			// Green means holding, red means reaching with nothing held, and gray means idle.
			if (holdingSomething)
				Gizmos.color = Color.green;
			else if (grabbing)
				Gizmos.color = Color.red;
			else
				Gizmos.color = Color.gray;
			Gizmos.DrawSphere(transform.position, 0.2f);
		}
	}
}
