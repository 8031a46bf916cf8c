// Stand-in for the game engine, not the engine itself: renderers, cameras, sound and text, which show
// nothing; a sound played is written as one line to standard output.
using System;
using System.Linq;

namespace UnityEngine {
	public struct Material {
		public Color color;
	}
	
	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
		public Bounds bounds => new Bounds(transform.position, Vector3.one);
		// Seen while enabled and the scene has a camera.
		public bool isVisible => enabled && Engine.scene.Any(g => g.GetComponent<Camera>());
	}
	
	public class Camera : Component {
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}
	
	public class AudioSource : Component {
		public float pitch = 1;
		public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine("PlayOneShot " + clip.name + " at " + name + " volume " + volumeScale + " pitch " + pitch);
	}
	
	// Blank: a name and a length, made by the host.
	public class AudioClip : Object {
		public float length;
	}
	
	public class GUIText : Component {
		public bool enabled = true;
	}
}
