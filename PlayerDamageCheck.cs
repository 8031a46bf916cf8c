/*
 * Sits on a body part and passes its hits to the Actor on the hierarchy root. Each collision with
 * another hierarchy sends one Impact carrying the relative speed and the other body's mass.
 * Staying in water sends the water Impact on every physics step.
 */
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class PlayerDamageCheck : MonoBehaviour {
	
	
	
	Actor actor;
	
	public void Start () {
		actor = collider.transform.root.GetComponent<Actor>();
	}
	
	public void OnCollisionEnter(Collision collision) {
		if (!actor.dead) {
			foreach (ContactPoint contact in collision.contacts) {
				// Contacts with the actor's own parts are skipped, and break allows only one hit
				// per collision.
				if(contact.otherCollider.transform.root.gameObject != transform.root.gameObject) {
					float impact = collision.relativeVelocity.magnitude;
					// A static collider has no body, and so no mass to hurt with.
					float mass = contact.otherCollider.rigidbody ? contact.otherCollider.rigidbody.mass : 0;
					
					StartCoroutine(actor.Impact(impact, mass, transform));
					break;
				}
			}
		}
	}

	public void OnTriggerStay(Collider collider) {
		// Water is recognized only by the name of the other collider's root object.
		if (collider.transform.root.gameObject.name == "Water")
			StartCoroutine(actor.Impact("Water", transform));
	}
}
