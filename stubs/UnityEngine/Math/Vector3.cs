// Stand-in for Unity's Vector3: real 3D vector math with Unity's semantics.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A 3D vector or point, as in Unity.</summary>
	public struct Vector3
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x_, float y_, float z_) { x = x_; y = y_; z = z_; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float this[int index_]
		{
			get
			{
				switch (index_)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index_)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }

		public static Vector3 Normalize(Vector3 value_)
		{
			float mag = value_.magnitude;
			return mag > kEpsilon ? value_ / mag : zero;
		}
		public static float Magnitude(Vector3 a_) { return a_.magnitude; }
		public static float SqrMagnitude(Vector3 a_) { return a_.sqrMagnitude; }
		public static float Dot(Vector3 a_, Vector3 b_) { return a_.x * b_.x + a_.y * b_.y + a_.z * b_.z; }
		public static Vector3 Cross(Vector3 a_, Vector3 b_)
		{
			return new Vector3(a_.y * b_.z - a_.z * b_.y, a_.z * b_.x - a_.x * b_.z, a_.x * b_.y - a_.y * b_.x);
		}
		public static float Distance(Vector3 a_, Vector3 b_) { return (a_ - b_).magnitude; }
		public static Vector3 Scale(Vector3 a_, Vector3 b_) { return new Vector3(a_.x * b_.x, a_.y * b_.y, a_.z * b_.z); }
		public static Vector3 Min(Vector3 a_, Vector3 b_) { return new Vector3(Math.Min(a_.x, b_.x), Math.Min(a_.y, b_.y), Math.Min(a_.z, b_.z)); }
		public static Vector3 Max(Vector3 a_, Vector3 b_) { return new Vector3(Math.Max(a_.x, b_.x), Math.Max(a_.y, b_.y), Math.Max(a_.z, b_.z)); }

		/// <summary>Angle in degrees (0..180) between two directions.</summary>
		public static float Angle(Vector3 from_, Vector3 to_)
		{
			return (float)Math.Acos(Mathf.Clamp(Dot(from_.normalized, to_.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		/// <summary>Linear interpolation, t clamped to 0..1.</summary>
		public static Vector3 Lerp(Vector3 a_, Vector3 b_, float t_)
		{
			t_ = Mathf.Clamp01(t_);
			return new Vector3(a_.x + (b_.x - a_.x) * t_, a_.y + (b_.y - a_.y) * t_, a_.z + (b_.z - a_.z) * t_);
		}

		public static Vector3 ClampMagnitude(Vector3 vector_, float maxLength_)
		{
			return vector_.sqrMagnitude > maxLength_ * maxLength_ ? vector_.normalized * maxLength_ : vector_;
		}

		public static Vector3 operator +(Vector3 a_, Vector3 b_) { return new Vector3(a_.x + b_.x, a_.y + b_.y, a_.z + b_.z); }
		public static Vector3 operator -(Vector3 a_, Vector3 b_) { return new Vector3(a_.x - b_.x, a_.y - b_.y, a_.z - b_.z); }
		public static Vector3 operator -(Vector3 a_) { return new Vector3(-a_.x, -a_.y, -a_.z); }
		public static Vector3 operator *(Vector3 a_, float d_) { return new Vector3(a_.x * d_, a_.y * d_, a_.z * d_); }
		public static Vector3 operator *(float d_, Vector3 a_) { return new Vector3(a_.x * d_, a_.y * d_, a_.z * d_); }
		public static Vector3 operator /(Vector3 a_, float d_) { return new Vector3(a_.x / d_, a_.y / d_, a_.z / d_); }

		/// <summary>Approximate equality, as Unity: the difference's squared length is below 1e-10.</summary>
		public static bool operator ==(Vector3 a_, Vector3 b_) { return SqrMagnitude(a_ - b_) < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a_, Vector3 b_) { return !(a_ == b_); }

		public override bool Equals(object other_)
		{
			if (!(other_ is Vector3)) return false;
			Vector3 v = (Vector3)other_;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return string.Format("({0}, {1}, {2})", x.ToString("F1", c), y.ToString("F1", c), z.ToString("F1", c));
		}
	}
}
