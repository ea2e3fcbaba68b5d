// Stands in for Unity's math value types: Vector2, Vector3, Quaternion, Color, Color32, Rect, Mathf.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => a * d;
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		/// <summary>
		/// Exact per-component equality in this stub, whereas Unity's Vector2 == also counts two
		/// vectors closer than about 1e-5 as equal; Equals, and so List.Contains, is exact in both.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public override bool Equals(object o) => o is Vector2 v && v == this;
		public override int GetHashCode() => HashCode.Combine(x, y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:F1}, {y:F1})";
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		/// <summary>
		/// Exact per-component equality in this stub, whereas Unity's Vector3 == also counts two
		/// vectors closer than about 1e-5 as equal; Equals is exact in both.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && v == this;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	// Rotations are kept as quaternions; Euler angles in degrees, applied Z, then X, then Y.
	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Quaternion Euler(Vector3 e) {
			float r = MathF.PI / 360;
			return new Quaternion(0, MathF.Sin(e.y * r), 0, MathF.Cos(e.y * r)) * new Quaternion(MathF.Sin(e.x * r), 0, 0, MathF.Cos(e.x * r))
				* new Quaternion(0, 0, MathF.Sin(e.z * r), MathF.Cos(e.z * r));
		}
		public Vector3 eulerAngles {
			get {
				float n = MathF.Sqrt(x * x + y * y + z * z + w * w);
				if (n == 0) return Vector3.zero;
				float a = x / n, b = y / n, c = z / n, d = w / n, g = 180 / MathF.PI;
				static float Deg(float v) { v %= 360; if (v < 0) v += 360; return MathF.Round(v, 4) % 360; }
				return new Vector3(Deg(MathF.Asin(Math.Clamp(2 * (d * a - b * c), -1, 1)) * g),
					Deg(MathF.Atan2(2 * (a * c + d * b), 1 - 2 * (a * a + b * b)) * g), Deg(MathF.Atan2(2 * (a * b + d * c), 1 - 2 * (a * a + c * c)) * g));
			}
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color white => new Color(1, 1, 1, 1);
		/// <summary>
		/// Exact per-channel equality in this stub, whereas Unity's Color == compares the colours
		/// as vectors and so also accepts nearly equal values.
		/// </summary>
		public static bool operator ==(Color p, Color q) => p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a;
		public static bool operator !=(Color p, Color q) => !(p == q);
		public override bool Equals(object o) => o is Color c && c == this;
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf {
		public const float PI = MathF.PI;
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Floor(float f) => MathF.Floor(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	}
}
