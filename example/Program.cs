// The host's part, played as the engine would: builds one scene in code (engine scenes are not
// written; art is blank placeholders) and runs it, one frame per line of standard input.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Builds the scene once, then turns each line of standard input into frames: Run sets fields,
/// holds input, steps the engine with the line's contacts and prints what it was told to show.
/// </summary>
public static class Program {
	
	/// <summary>
	/// The groups are greedy, so "hit a with b with c at 2" gives the names "a with b" and "c"; the
	/// speed can hold no spaces.
	/// </summary>
	static readonly Regex hit = new Regex(@"^hit (.+) with (.+) at (\S+)$");
	
	static void Main () {
		// Load holds back every Awake until Build returns, so each script wakes with the fields
		// Build gave it, such as the bulletPrefab of Boss_js.
		Engine.Load(Build);
		string line;
		while ((line = Console.ReadLine()) != null) {
			// A line that fails to parse, such as "*x", throws here; it is reported and the next
			// line still runs.
			try {
				Run(line);
			}
			catch (Exception e) {
				Console.WriteLine("Can't run \"" + line + "\": " + e.Message);
			}
		}
	}
	
	#region Scene
	public static void Build () {
		// A centre at y = -0.5 and a box 1 high put the ground's top face at y = 0.
		GameObject ground = Make("Ground", null, 0, -0.5f, 0, 1, false);
		ground.collider.size = new Vector3(100, 1, 100);
		
		GameObject camera = Make("Main Camera", null, 0, 5, -10, 0, false, false);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.LookAt(new Vector3(0, 1, 0));
		
		GameObject water = Make("Water", null, 0, -0.4f, -20, 1, false);
		water.collider.size = new Vector3(10, 1, 10);
		// As a trigger, "hit X with Water" sends X OnTriggerStay, not OnCollisionEnter.
		water.collider.isTrigger = true;
		
		GameObject manager = Make("Scene Manager", null, 0, 0, 0, 0, false, false);
		manager.tag = "Scene Manager";
		manager.AddComponent<SceneManager>();
		
		GameObject player0 = Fighter(0, -1, Color.red);
		Fighter(1, 1, Color.green);
		Actor();
		Ragdoll();
		
		GameObject bullet = Make("Bullet", null, 0, -100, 0, 0.2f);
		bullet.rigidbody.mass = 5;
		GameObject boss = Make("Boss", null, 0, 1, 20, 2, false);
		boss.transform.LookAt(player0.transform);
		Boss_js bossScript = boss.AddComponent<Boss_js>();
		bossScript.bulletPrefab = bullet;
		bossScript.playerTransform = player0.transform;
		
		GUIText resetText = Make("Reset Text", null, 0, 0, 0, 0, false, false).AddComponent<GUIText>();
		Make("Restart", null, 0, 3, 10, 1, false).AddComponent<Restart_js>().resetText = resetText;
		Make("Test", null, 0, 0, 0, 0, false, false).AddComponent<NewBehaviourScript>();
	}
	
	// An object under a parent, with a box of that size (none at 0), a body and a mesh.
	static GameObject Make (string name, Transform parent, float x, float y, float z, float box = 0.3f, bool body = true, bool mesh = true) {
		GameObject made = new GameObject(name);
		// Positions here are world ones, so callers pass each part's world coordinates, not
		// offsets from the parent.
		made.transform.parent = parent;
		made.transform.position = new Vector3(x, y, z);
		// A box of 0 gives no Collider; any other value gives a cube of that edge.
		if (box > 0)
			made.AddComponent<Collider>().size = Vector3.one * box;
		if (body)
			made.AddComponent<Rigidbody>();
		if (mesh)
			made.AddComponent<Renderer>();
		return made;
	}
	
	static AudioClip[] Clips (string name, int count) {
		return Enumerable.Range(1, count).Select(i => new AudioClip { name = name + " " + i, length = 0.5f }).ToArray();
	}
	
	static GameObject Fighter (int number, float x, Color color) {
		GameObject root = Make("Fighter", null, x, 1.5f, 0, 0, false);
		Transform hips = Make("hips", root.transform, x, 1.2f, 0).transform;
		Transform chest = Make("chest", hips, x, 1.7f, 0).transform;
		Transform head = Make("head", chest, x, 2.2f, 0).transform;
		Make("eyes", head, x, 2.25f, 0.15f, 0, false).AddComponent<Blink>();
		// Under the chest, the target finder's transform.root is this fighter's root, which
		// Targeting skips as its own.
		Make("targetFinder", chest, x, 1.7f, 0.3f, 0, false, false).AddComponent<Targeting>();
		foreach (int side in new[] { -1, 1 }) {
			string name = side < 0 ? "left" : "right";
			// For fighter 0 at x = -1, the left arm sits at x = -1.4 and the right hand at x =
			// -0.1.
			Transform arm = Make(name + "Arm", chest, x + side * 0.4f, 1.7f, 0).transform;
			Transform forarm = Make(name + "Forarm", arm, x + side * 0.7f, 1.5f, 0).transform;
			Make(name + "Hand", forarm, x + side * 0.9f, 1.3f, 0);
			Transform thigh = Make(name + "Thigh", hips, x + side * 0.2f, 0.9f, 0).transform;
			Make(name + "Leg", thigh, x + side * 0.2f, 0.6f, 0);
		}
		Make("stomach", hips, x, 1.45f, 0);
		Make("groin", hips, x, 1, 0);
		Make("ball", hips, x, 0.25f, 0, 0.5f);
		
		Player player = root.AddComponent<Player>();
		player.player = number;
		player.actorColor = color;
		root.AddComponent<Movement>().movementSpeed = 20;
		Jump jump = root.AddComponent<Jump>();
		jump.jumpStrength = 30;
		jump.fallTime = 0.5f;
		Health health = root.AddComponent<Health>();
		health.canDie = true;
		health.maxStunTime = 3;
		health.stunThreshold = 20;
		health.hurtSound = Clips("hurt", 2);
		health.stunSound = Clips("stun", 2);
		health.deathSound = Clips("death", 2);
		health.punchSound = Clips("punch", 2);
		return root;
	}
	
	static void Actor () {
		// Every Actor part is a direct child of its root, as the root.Find lookup below needs: it
		// matches one level of children per name.
		Transform root = Make("Actor", null, 10, 1, 0, 0, false, false).transform;
		Make("Head", root, 10, 2, 0, 0.5f).AddComponent<AudioSource>();
		Make("Body", root, 10, 1.2f, 0, 0, false);
		Make("Body Upper Collider", root, 10, 1.5f, 0, 0.5f, true, false);
		Make("Body Lower Collider", root, 10, 0.9f, 0, 0.5f, true, false);
		Make("Ball", root, 10, 0.4f, 0, 0.8f);
		Make("Left Hand", root, 9.4f, 1.4f, 0).AddComponent<Grab>();
		Make("Right Hand", root, 10.6f, 1.4f, 0).AddComponent<Grab>();
		foreach (string part in new[] { "Head", "Body Upper Collider", "Ball", "Left Hand", "Right Hand" })
			root.Find(part).gameObject.AddComponent<PlayerDamageCheck>();
		
		Actor actor = root.gameObject.AddComponent<Actor>();
		actor.player = 1;
		actor.hurtSound = Clips("hurt", 2);
		actor.deathSound = Clips("death", 2);
		actor.onGround = true;
		actor.waterIsCold = true;
	}
	
	// The root stands a little under the ground, so the parts start held up.
	static void Ragdoll () {
		Transform root = Make("Ragdoll", null, 20, -0.1f, 0, 0, false, false).transform;
		// With a box of 0, each ragdoll part gets a body and a mesh but no collider.
		Make("head", root, 20, 1.8f, 0, 0);
		Make("body_upper", root, 20, 1.4f, 0, 0);
		Make("body_lower", root, 20, 1, 0, 0);
		foreach (int side in new[] { -1, 1 }) {
			string name = side < 0 ? "left_" : "right_";
			Make(name + "arm_upper", root, 20 + side * 0.3f, 1.4f, 0, 0);
			Make(name + "arm_lower", root, 20 + side * 0.3f, 1.1f, 0, 0);
			Make(name + "hand", root, 20 + side * 0.3f, 0.85f, 0, 0);
			Make(name + "leg_upper", root, 20 + side * 0.15f, 0.7f, 0, 0);
			Make(name + "leg_lower", root, 20 + side * 0.15f, 0.35f, 0, 0);
			Make(name + "foot", root, 20 + side * 0.15f, 0.05f, 0, 0);
			Make(name + "toe", root, 20 + side * 0.15f, 0.05f, 0.15f, 0);
		}
		root.gameObject.AddComponent<playerControllerExample1>();
	}
	#endregion
	
	#region Input
	// One line: entries held for the frame, contacts and clicks, shows and sets, and "*N" to repeat.
	public static void Run (string line) {
		// For example, "Jump, Horizontal=0.5, show Fighter, *3" holds Jump and the axis for 3
		// frames, then shows the fighter once; blank entries are dropped.
		var entries = line.Split(',').Select(e => e.Trim()).Where(e => e.Length > 0).ToList();
		int frames = 1;
		// Only a last entry starting with * repeats; "*0" runs no frame.
		bool repeat = entries.Count > 0 && entries[^1].StartsWith("*");
		if (repeat) {
			frames = int.Parse(entries[^1].Substring(1));
			entries.RemoveAt(entries.Count - 1);
		}
		// Sets apply before any frame of the line, wherever they stand in it.
		foreach (string entry in entries.Where(e => e.StartsWith("set ")))
			Set(entry.Substring(4));
		var inputs = entries.Where(e => !e.StartsWith("show ") && !e.StartsWith("set ")).ToList();
		// A line of only shows and sets runs no frame; an empty line runs one.
		if (repeat || inputs.Count > 0 || entries.Count == 0) {
			for (int i = 0; i < frames; i++) {
				// Input is held afresh each frame and Step copies the held set into previous at
				// its end, so in the example GetButtonDown("Jump") is true in the first frame
				// only, given Jump was not held in the frame before.
				Input.Release();
				foreach (string entry in inputs.Where(e => !e.StartsWith("click ") && !e.StartsWith("hit "))) {
					string[] axis = entry.Split('=');
					// An entry with no "=" holds a button or key; "Horizontal=0.5" sets that axis,
					// with a dot as the decimal mark.
					if (axis.Length == 1)
						Input.SetButton(entry, true);
					else
						Input.SetAxis(axis[0].Trim(), float.Parse(axis[1], CultureInfo.InvariantCulture));
				}
				// Step runs these contacts after FixedUpdate and before Update; entries that are
				// neither click nor hit do nothing there.
				Engine.Step(() => inputs.ForEach(Contact));
			}
		}
		foreach (string entry in entries.Where(e => e.StartsWith("show ")))
			Show(entry.Substring(5));
	}
	
	static GameObject Find (string name) {
		GameObject found = GameObject.Find(name);
		if (!found)
			Console.WriteLine("Nothing is named " + name);
		return found;
	}
	
	// A click, or a contact: a trigger is stayed in, anything else is collided with.
	static void Contact (string entry) {
		Match contact = hit.Match(entry);
		if (entry.StartsWith("click "))
			Find(entry.Substring(6))?.SendMessage("OnMouseDown");
		else if (contact.Success) {
			GameObject a = Find(contact.Groups[1].Value), b = Find(contact.Groups[2].Value);
			if (!a || !b)
				return;
			// B's collider decides the contact: "hit Fighter with Water at 0" sends Fighter
			// OnTriggerStay and leaves the speed unused, while "hit Boss with Bullet at 12" sends
			// Boss OnCollisionEnter with relativeVelocity (0, 0, 12) and one contact at the Boss's
			// position.
			Collider other = b.collider;
			if (!other)
				Console.WriteLine(b.name + " has no collider");
			else if (other.isTrigger)
				a.SendMessage("OnTriggerStay", other);
			else
				a.SendMessage("OnCollisionEnter", new Collision {
					relativeVelocity = Vector3.forward * float.Parse(contact.Groups[3].Value, CultureInfo.InvariantCulture),
					rigidbody = b.rigidbody,
					collider = other,
					contacts = new[] { new ContactPoint { point = a.transform.position, otherCollider = other } }
				});
		}
	}
	
	// The public fields of the object's scripts, as the inspector shows them.
	static void Show (string name) {
		GameObject shown = Find(name);
		if (!shown)
			return;
		Console.WriteLine(name + ":");
		// Lists only live scripts, each with its public instance fields, skipping HideInInspector
		// fields and dictionaries; properties are not shown.
		foreach (MonoBehaviour script in shown.GetComponents<MonoBehaviour>()) {
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				object value = field.GetValue(script);
				if (!field.IsDefined(typeof(HideInInspector)) && !(value is IDictionary))
					Console.WriteLine("  " + script.GetType().Name + "." + field.Name + " = " + Text(value));
			}
		}
		if (shown.rigidbody) {
			Console.WriteLine("  Rigidbody.velocity = " + shown.rigidbody.velocity);
			Console.WriteLine("  Rigidbody.angularVelocity = " + shown.rigidbody.angularVelocity);
		}
	}
	
	static string Text (object value) {
		// Lists and arrays print in brackets, item by item, while a string stays whole, so an
		// int[] holding 3 and 3 gives "[3, 3]".
		if (value is IEnumerable list && !(value is string))
			return "[" + string.Join(", ", list.Cast<object>().Select(Text)) + "]";
		if (value is IFormattable number)
			return number.ToString(null, CultureInfo.InvariantCulture);
		// This is a plain reference test, so a destroyed object is not None, and its ToString
		// prints "null".
		return value == null ? "None" : value.ToString();
	}
	
	// "A FIELD VALUE": the field of the first of A's scripts that has one.
	static void Set (string entry) {
		string[] words = entry.Split(' ');
		// The last two words are the field and the value, and the rest is the object's name:
		// "Scene Manager totalPlayers 3" sets totalPlayers on Scene Manager.
		string name = string.Join(" ", words[..^2]), fieldName = words[^2], value = words[^1];
		GameObject target = Find(name);
		if (!target)
			return;
		foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>()) {
			FieldInfo field = script.GetType().GetField(fieldName);
			if (field != null) {
				// Enums parse by member name; other types go through Convert.ChangeType, which
				// throws for a Color, and Main then reports the line.
				field.SetValue(script, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
				return;
			}
		}
		Console.WriteLine(name + " has no field " + fieldName);
	}
	#endregion
}
