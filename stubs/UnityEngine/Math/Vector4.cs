// Stand-in for Unity's Vector4: a four-component vector (shader parameters).
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A four-component vector, as in Unity; converts implicitly from Vector3 (w 0).</summary>
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x_, float y_, float z_, float w_) { x = x_; y = y_; z = z_; w = w_; }

		public static implicit operator Vector4(Vector3 v_) { return new Vector4(v_.x, v_.y, v_.z, 0f); }

		public override bool Equals(object other_)
		{
			if (!(other_ is Vector4)) return false;
			Vector4 v = (Vector4)other_;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return string.Format("({0}, {1}, {2}, {3})", x.ToString("F1", c), y.ToString("F1", c), z.ToString("F1", c), w.ToString("F1", c));
		}
	}
}
