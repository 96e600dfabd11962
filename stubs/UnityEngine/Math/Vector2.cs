// Stand-in for Unity's Vector2: real 2D vector math with Unity's semantics.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A 2D vector or point, as in Unity.</summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x_, float y_) { x = x_; y = y_; }

		public float sqrMagnitude { get { return x * x + y * y; } }

		public static Vector2 operator *(Vector2 a_, float d_) { return new Vector2(a_.x * d_, a_.y * d_); }
		public static Vector2 operator *(float d_, Vector2 a_) { return new Vector2(a_.x * d_, a_.y * d_); }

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
