// Stand-in for Unity's Color: RGBA floats with Unity's named colours and arithmetic.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>An RGBA colour with components in 0..1, as in Unity.</summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r_, float g_, float b_, float a_) { r = r_; g = g_; b = b_; a = a_; }
		public Color(float r_, float g_, float b_) { r = r_; g = g_; b = b_; a = 1f; }

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

		/// <summary>Component-wise linear interpolation, t clamped to 0..1.</summary>
		public static Color Lerp(Color a_, Color b_, float t_)
		{
			t_ = Mathf.Clamp01(t_);
			return new Color(a_.r + (b_.r - a_.r) * t_, a_.g + (b_.g - a_.g) * t_, a_.b + (b_.b - a_.b) * t_, a_.a + (b_.a - a_.a) * t_);
		}

		public static implicit operator Vector4(Color c_) { return new Vector4(c_.r, c_.g, c_.b, c_.a); }

		public override bool Equals(object other_)
		{
			if (!(other_ is Color)) return false;
			Color c = (Color)other_;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}
		public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return string.Format("RGBA({0}, {1}, {2}, {3})", r.ToString("F3", c), g.ToString("F3", c), b.ToString("F3", c), a.ToString("F3", c));
		}
	}
}
