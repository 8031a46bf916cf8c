// Stand-in for the game engine, not the engine itself: vectors, rotations, colours and the maths
// helpers that the scripts call.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		
		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		
		/// <summary>
		/// This indexer is read-only and internal in this stub, and any index but 0 or 1 gives z,
		/// while Unity's indexer can be set and throws for an index outside 0 to 2.
		/// </summary>
		internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		/// <summary>
		/// Dot and Cross are internal in this stub; Unity's are public.
		/// </summary>
		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		
		// In degrees.
		public static float Angle(Vector3 from, Vector3 to) {
			float lengths = from.magnitude * to.magnitude;
			return lengths < 1e-15f ? 0 : MathF.Acos(Math.Clamp(Dot(from, to) / lengths, -1, 1)) * 180 / MathF.PI;
		}
		
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		// Equal when nearly so.
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
	}
	
	public struct Quaternion {
		public float x, y, z, w;
		
		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 axis = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross(axis, v);
			return v + q.w * t + Vector3.Cross(axis, t);
		}
		
		// Turns forward onto the direction with world up kept: a turn about up, then a tilt, no roll.
		internal static Quaternion LookRotation(Vector3 forward) {
			Vector3 f = forward.normalized;
			float yaw = MathF.Atan2(f.x, f.z) / 2, pitch = -MathF.Asin(f.y) / 2;
			return new Quaternion(MathF.Cos(yaw) * MathF.Sin(pitch), MathF.Sin(yaw) * MathF.Cos(pitch),
				-MathF.Sin(yaw) * MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
		}
	}
	
	public struct Color {
		public float r, g, b, a;
		
		public Color(float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
		public static Color green => new Color(0, 1, 0);
		public static Color red => new Color(1, 0, 0);
		public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
	}
	
	public struct Bounds {
		public Vector3 center;
		public Vector3 size;
		
		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}
	}
	
	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
		public static float Round(float f) => MathF.Round(f);
		/// <summary>
		/// Math.Clamp throws when min exceeds max, unlike Unity's Mathf.Clamp, which does not
		/// throw.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}
	
	public static class Random {
		static readonly System.Random source = new System.Random();
		// The int form leaves max out, the float form takes it in.
		public static int Range(int min, int max) => source.Next(min, max);
		public static float Range(float min, float max) => min + (float) source.NextDouble() * (max - min);
	}
}
