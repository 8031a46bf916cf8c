// Stand-in for the game engine, not the engine itself: the frame loop that the host drives (Engine,
// a stand-in-only class), time, input held by the host, and what the engine would show or load,
// written as one line to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static List<MonoBehaviour> loading;
		internal static int frame;
		
		// Builds a scene as the engine loads one: the scripts wake once all fields are set.
		public static void Load(Action build) {
			loading = new List<MonoBehaviour>();
			build();
			List<MonoBehaviour> scripts = loading;
			loading = null;
			scripts.ForEach(script => Call(script, "Awake"));
		}
		
		internal static void Awake(MonoBehaviour script) {
			if (loading != null)
				loading.Add(script);
			else
				Call(script, "Awake");
		}
		
		// One frame, one fixed step; the host's contacts come after the physics step.
		public static void Step(Action contacts = null) {
			frame++;
			foreach (MonoBehaviour script in Scripts().Where(s => !s.started)) {
				script.started = true;
				Call(script, "Start");
			}
			Send("FixedUpdate");
			contacts?.Invoke();
			Send("Update");
			foreach (Coroutine routine in routines.ToList()) {
				if (!routine.owner || (Due(routine.resumeAt) && !Resume(routine)))
					routines.Remove(routine);
			}
			Send("OnDrawGizmos");
			foreach (var d in destroys.Where(d => Due(d.at)).ToList()) {
				destroys.Remove(d);
				if (d.obj is GameObject g)
					g.Kill();
				else
					d.obj.destroyed = true;
			}
			Input.previous = new HashSet<string>(Input.held);
		}
		
		// Empties the scene, time and input.
		public static void Reset() {
			scene.Clear();
			destroys.Clear();
			routines.Clear();
			Physics.ignored.Clear();
			frame = 0;
			Input.Release();
			Input.previous.Clear();
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
		}
		
		static bool Due(float at) => Time.time + 0.0001f >= at;
		static List<MonoBehaviour> Scripts() => scene.ToList().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
		
		static void Send(string message) {
			foreach (MonoBehaviour script in Scripts())
				if (script)
					Call(script, message);
		}
		
		// Messages are found by name whatever their access; an exception is written out and the loop goes on.
		internal static void Call(MonoBehaviour script, string message, object value = null) {
			MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
			try {
				method?.Invoke(script, method.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
		}
		
		static void Report(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
		
		class Coroutine {
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float resumeAt;
		}
		
		internal static void Run(MonoBehaviour owner, IEnumerator steps) {
			Coroutine routine = new Coroutine { owner = owner, steps = steps };
			if (Resume(routine))
				routines.Add(routine);
		}
		
		// Runs on to the next yield; false once the coroutine has ended or failed.
		static bool Resume(Coroutine routine) {
			try {
				if (!routine.steps.MoveNext())
					return false;
			}
			catch (Exception e) {
				Report(e);
				return false;
			}
			routine.resumeAt = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime);
			return true;
		}
	}
	
	public static class Time {
		public static float deltaTime => 0.02f;
		public static float time => Engine.frame * deltaTime;
	}
	
	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
	
	// Buttons, keys and axes by name, held by the host.
	public static class Input {
		internal static HashSet<string> held = new HashSet<string>();
		internal static HashSet<string> previous = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		
		public static void SetButton(string name, bool isHeld) {
			if (isHeld)
				held.Add(name);
			else
				held.Remove(name);
		}
		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void Release() {
			held.Clear();
			axes.Clear();
		}
		
		public static bool GetButton(string name) => held.Contains(name);
		public static bool GetButtonDown(string name) => held.Contains(name) && !previous.Contains(name);
		public static bool GetButtonUp(string name) => previous.Contains(name) && !held.Contains(name);
		public static bool GetKeyDown(string name) => GetButtonDown(name);
		public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;
	}
	
	public static class Application {
		public static bool isPlaying => true;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		
		public static void LoadLevel(int index) {
			loadedLevel = index;
			Console.WriteLine("LoadLevel " + index);
		}
		public static void LoadLevel(string name) {
			loadedLevelName = name;
			Console.WriteLine("LoadLevel " + name);
		}
	}
	
	public static class Debug {
		public static void DrawLine(Vector3 start, Vector3 end) => Console.WriteLine("DrawLine " + start + " " + end);
		public static void DrawRay(Vector3 start, Vector3 dir) => Console.WriteLine("DrawRay " + start + " " + dir);
	}
	
	public static class Gizmos {
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) => Console.WriteLine("DrawSphere " + center + " " + radius + " " + color);
	}
	
	public class HideInInspector : Attribute {
	}
	
	public class RangeAttribute : Attribute {
		public RangeAttribute(float min, float max) {
		}
	}
}
