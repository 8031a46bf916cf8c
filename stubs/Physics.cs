// Stand-in for the game engine, not the engine itself: rigidbodies whose velocities take impulses
// (bodies are not moved: no gravity, no contact solving), box colliders with raycasts, and the
// contacts that the host hands in.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	// The scripts push with impulses only.
	public enum ForceMode {
		Impulse
	}
	
	public class Rigidbody : Component {
		public float mass = 1;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool freezeRotation;
		public float maxAngularVelocity = 7;
		public bool isKinematic;
		public bool useConeFriction;
		
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
		public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.rotation * force, mode);
		public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque / mass;
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) => AddTorque(transform.rotation * torque, mode);
		
		// Off its centre a force turns the body too.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) {
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}
	}
	
	// A box of the given size around its transform.
	public class Collider : Component {
		public Vector3 size = Vector3.one;
		public bool isTrigger;
		public Bounds bounds => new Bounds(transform.position, size);
	}
	
	public class HingeJoint : Component {
		public Rigidbody connectedBody;
	}
	
	public struct RaycastHit {
		public float distance;
	}
	
	public static class Physics {
		internal static readonly List<(Collider, Collider)> ignored = new List<(Collider, Collider)>();
		
		public static void IgnoreCollision(Collider collider1, Collider collider2) => ignored.Add((collider1, collider2));
		public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => ignored.Contains((collider1, collider2)) || ignored.Contains((collider2, collider1));
		
		// The nearest box that the ray enters, leaving out triggers and a box that holds the origin.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			Vector3 way = direction.normalized;
			foreach (Collider box in Engine.scene.SelectMany(g => g.GetComponents<Collider>()).Where(c => !c.isTrigger))
				hitInfo.distance = System.Math.Min(hitInfo.distance, Enter(origin, way, box.bounds));
			return hitInfo.distance < float.PositiveInfinity;
		}
		
		// How far along the ray it enters the box; infinity when it misses or starts inside.
		static float Enter(Vector3 origin, Vector3 direction, Bounds box) {
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float low = box.center[i] - box.size[i] / 2, high = box.center[i] + box.size[i] / 2;
				if (direction[i] == 0) {
					if (origin[i] < low || origin[i] > high)
						return float.PositiveInfinity;
					continue;
				}
				float t1 = (low - origin[i]) / direction[i], t2 = (high - origin[i]) / direction[i];
				near = System.Math.Max(near, System.Math.Min(t1, t2));
				far = System.Math.Min(far, System.Math.Max(t1, t2));
			}
			return near > 0 && near <= far ? near : float.PositiveInfinity;
		}
	}
	
	// Handed in by the host with OnCollisionEnter.
	public class Collision {
		public Vector3 relativeVelocity;
		public Rigidbody rigidbody;
		public Collider collider;
		public ContactPoint[] contacts;
	}
	
	public struct ContactPoint {
		public Vector3 point;
		public Collider otherCollider;
	}
}
