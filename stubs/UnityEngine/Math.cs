// Stand-in for the Unity engine, which is the host of these scripts and is not rebuilt here:
// vectors, rotations, colours and curves, with real math and Unity's conventions
// (left-handed axes, Euler angles applied Z, then X, then Y).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);

		public static Vector3 one => new Vector3(1, 1, 1);

		public float magnitude => (float)Math.Sqrt(Dot(this, this));

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1e-5f ? this / length : zero;
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static Vector3 operator *(float d, Vector3 a) => a * d;

		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		/// <summary>
		/// Equal within Unity's tolerance: the two are less than 1e-5 apart.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) => Dot(a - b, a - b) < 1e-10f;

		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

		public override bool Equals(object other) => other is Vector3 v && this == v;

		public override int GetHashCode() => (x, y, z).GetHashCode();

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		internal static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		private Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		private static Quaternion AngleAxis(float degrees, float ax, float ay, float az)
		{
			double half = degrees * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
		}

		/// <summary>
		/// Rotates about z, then x, then y, as Unity does.
		/// </summary>
		public static Quaternion Euler(Vector3 euler)
		{
			return AngleAxis(euler.y, 0, 1, 0) * AngleAxis(euler.x, 1, 0, 0) * AngleAxis(euler.z, 0, 0, 1);
		}

		/// <summary>
		/// The angles of Euler's order back, each in 0 to 360.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				double m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
				double m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				double m12 = 2 * (y * z - w * x), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
				double ex = Math.Asin(Math.Clamp(-m12, -1, 1)), ey, ez;
				if (Math.Abs(m12) < 0.9999999)
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ey = Math.Atan2(-m20, m00);
					ez = 0;
				}
				return new Vector3(ToDegrees360(ex), ToDegrees360(ey), ToDegrees360(ez));
			}
		}

		private static float ToDegrees360(double radians)
		{
			float degrees = (float)(radians * 180.0 / Math.PI) % 360f;
			return degrees < 0 ? degrees + 360f : degrees;
		}

		/// <summary>
		/// The rotation whose forward axis is along forward and whose up axis is as near up as it
		/// can be.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			// A zero forward gives (0, 0, 0.5, 0) in this stub, not a unit rotation; Unity logs
			// that the viewing vector is zero and returns identity.
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(up, f).normalized;
			if (r == Vector3.zero)
			{
				r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0), f).normalized;
			}
			Vector3 u = Vector3.Cross(f, r);

			// The columns of the rotation matrix are r, u and f.
			float trace = r.x + u.y + f.z;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			float t = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
			return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, t / 4, (r.y - u.x) / t);
		}

		internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(q x v) + 2 q x (q x v), with q the vector part.
			Vector3 qv = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(qv, v) * 2;
			return v + t * q.w + Vector3.Cross(qv, t);
		}
	}

	public static class Mathf
	{
		public static float Min(float a, float b) => a < b ? a : b;

		public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color green => new Color(0, 1, 0, 1);

		public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);

		public static Color red => new Color(1, 0, 0, 1);

		public static Color black => new Color(0, 0, 0, 1);

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>
	/// A curve of keys, evaluated linearly between them and held flat past either end.
	/// </summary>
	public class AnimationCurve
	{
		private readonly List<(float time, float value)> m_keys = new List<(float time, float value)>();

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			AnimationCurve curve = new AnimationCurve();
			curve.m_keys.Add((timeStart, valueStart));
			curve.m_keys.Add((timeEnd, valueEnd));
			return curve;
		}

		public float Evaluate(float time)
		{
			if (m_keys.Count == 0)
			{
				return 0;
			}
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			for (int i = 1; i < m_keys.Count; i++)
			{
				if (time <= m_keys[i].time)
				{
					var (t0, v0) = m_keys[i - 1];
					var (t1, v1) = m_keys[i];
					// Straight lines between keys; Unity interpolates with each key's tangents,
					// which matches only where the tangents follow the line, as in Linear.
					return v0 + (v1 - v0) * (time - t0) / (t1 - t0);
				}
			}
			return m_keys[m_keys.Count - 1].value;
		}
	}
}
