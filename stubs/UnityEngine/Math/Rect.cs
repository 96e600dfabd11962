// Stand-in for Unity's Rect: a 2D rectangle (GUI and screen areas).
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A rectangle from its corner (x, y) and size, as in Unity.</summary>
	public struct Rect
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float left_, float top_, float width_, float height_) { _x = left_; _y = top_; _width = width_; _height = height_; }

		public float x { get { return _x; } }
		public float y { get { return _y; } }
		public float width { get { return _width; } }
		public float height { get { return _height; } }

		public override bool Equals(object other_)
		{
			if (!(other_ is Rect)) return false;
			Rect r = (Rect)other_;
			return _x == r._x && _y == r._y && _width == r._width && _height == r._height;
		}
		public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", _x.ToString("F2", c), _y.ToString("F2", c), _width.ToString("F2", c), _height.ToString("F2", c));
		}
	}
}
