// Stand-in for the game engine, not the engine itself: objects, the scene's game objects, components,
// scripts and transforms, with only the members that the scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }
		internal virtual bool alive => !destroyed;
		
		// A destroyed object compares equal to null and is false.
		static bool Alive(Object o) => !ReferenceEquals(o, null) && o.alive;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// This stub gives only the name, unlike Unity, whose ToString adds the type in brackets.
		/// </summary>
		public override string ToString() => alive ? name : "null";
		
		// Takes effect at the end of the frame, or once t seconds have passed.
		public static void Destroy(Object obj, float t = 0) {
			if (obj)
				Engine.destroys.Add((obj, Time.time + t));
		}
		
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be copied in this stub, and a Component original fails the
			// cast, unlike Unity, which clones the component's game object and returns the copied
			// component.
			GameObject copy = ((GameObject) original).Copy(original.name + "(Clone)", null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}
	
	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		/// <summary>
		/// Any string can be set as a tag in this stub, while Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; }
		
		public GameObject(string name = "New Game Object") {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}
		
		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			if (component is MonoBehaviour script)
				Engine.Awake(script);
			return component;
		}
		
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.alive);
		public T GetComponent<T>() where T : Component => (T) GetComponent(typeof(T));
		public T[] GetComponents<T>() where T : Component => components.OfType<T>().Where(c => c.alive).ToArray();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public AudioSource audio => GetComponent<AudioSource>();
		
		// Calls the method on every script of the object.
		public void SendMessage(string methodName, object value = null) {
			// An object with no script that has the method gets no error here, unlike Unity, whose
			// SendMessage logs one by default.
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
				Engine.Call(script, methodName, value);
		}
		
		// A name, or a path of names from an object down its children ("root/child").
		public static GameObject Find(string name) {
			string[] names = name.Split(new[] { '/' }, 2);
			foreach (GameObject g in Engine.scene.Where(g => g.name == names[0])) {
				Transform found = names.Length > 1 ? g.transform.Find(names[1]) : g.transform;
				if (found)
					return found.gameObject;
			}
			return null;
		}
		
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag).ToArray();
		
		internal GameObject Copy(string copyName, Transform parent) {
			GameObject copy = new GameObject(copyName) { tag = tag };
			copy.transform.parent = parent;
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in components.Where(c => c.alive && c != transform)) {
				Component clone = c.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				if (clone is MonoBehaviour script) {
					script.started = false;
					Engine.Awake(script);
				}
			}
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Copy(child.name, copy.transform);
			return copy;
		}
		
		// Destroying an object destroys its children too.
		internal void Kill() {
			destroyed = true;
			Engine.scene.Remove(this);
			foreach (Transform child in transform.children)
				child.gameObject.Kill();
		}
	}
	
	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		internal override bool alive => !destroyed && gameObject.alive;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Renderer renderer => gameObject.renderer;
		public Collider collider => gameObject.collider;
		public AudioSource audio => gameObject.audio;
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		internal Component Clone() => (Component) MemberwiseClone();
	}
	
	public class MonoBehaviour : Component {
		internal bool started;
		
		// Runs to the first yield now, the rest in the frames to come.
		public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
		public static void print(object message) => Console.WriteLine(message);
	}
	
	// Positions and rotations are the world's; moving a parent does not carry its children.
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		
		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
		public Transform root => parent ? parent.root : this;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public void Translate(Vector3 translation) => position += rotation * translation;
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
		
		// A child by name, or a path of names down the children.
		public Transform Find(string name) {
			Transform found = this;
			foreach (string childName in name.Split('/'))
				found = found?.children.FirstOrDefault(c => c.name == childName && c.alive);
			return found;
		}
		public Transform FindChild(string name) => Find(name);
	}
}
