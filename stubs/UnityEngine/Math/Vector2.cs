// Stand-in for Unity's Vector2: real 2D vector math with Unity's semantics.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A 2D vector or point, as in Unity; converts implicitly to and from Vector3 (z dropped or 0).</summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x_, float y_) { x = x_; y = y_; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public static Vector2 operator +(Vector2 a_, Vector2 b_) { return new Vector2(a_.x + b_.x, a_.y + b_.y); }
		public static Vector2 operator -(Vector2 a_, Vector2 b_) { return new Vector2(a_.x - b_.x, a_.y - b_.y); }
		public static Vector2 operator -(Vector2 a_) { return new Vector2(-a_.x, -a_.y); }
		public static Vector2 operator *(Vector2 a_, float d_) { return new Vector2(a_.x * d_, a_.y * d_); }
		public static Vector2 operator *(float d_, Vector2 a_) { return new Vector2(a_.x * d_, a_.y * d_); }
		public static Vector2 operator /(Vector2 a_, float d_) { return new Vector2(a_.x / d_, a_.y / d_); }
		public static bool operator ==(Vector2 a_, Vector2 b_) { return (a_ - b_).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a_, Vector2 b_) { return !(a_ == b_); }

		public static implicit operator Vector2(Vector3 v_) { return new Vector2(v_.x, v_.y); }
		public static implicit operator Vector3(Vector2 v_) { return new Vector3(v_.x, v_.y, 0f); }

		public override bool Equals(object other_)
		{
			if (!(other_ is Vector2)) return false;
			Vector2 v = (Vector2)other_;
			return x.Equals(v.x) && y.Equals(v.y);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

		public override string ToString()
		{
			return string.Format("({0}, {1})", x.ToString("F1", CultureInfo.InvariantCulture), y.ToString("F1", CultureInfo.InvariantCulture));
		}
	}
}
