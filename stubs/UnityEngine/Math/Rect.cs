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

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }

		/// <summary>Setting xMin/yMin moves that edge and keeps the opposite one, as in Unity.</summary>
		public float xMin { get { return _x; } set { float oldMax = xMax; _x = value; _width = oldMax - _x; } }
		public float yMin { get { return _y; } set { float oldMax = yMax; _y = value; _height = oldMax - _y; } }
		public float xMax { get { return _x + _width; } set { _width = value - _x; } }
		public float yMax { get { return _y + _height; } set { _height = value - _y; } }

		public Vector2 center { get { return new Vector2(_x + _width * 0.5f, _y + _height * 0.5f); } }

		/// <summary>True for a point inside: min edges included, max edges excluded.</summary>
		public bool Contains(Vector2 point_) { return point_.x >= xMin && point_.x < xMax && point_.y >= yMin && point_.y < yMax; }
		public bool Contains(Vector3 point_) { return Contains(new Vector2(point_.x, point_.y)); }

		public static bool operator ==(Rect a_, Rect b_) { return a_._x == b_._x && a_._y == b_._y && a_._width == b_._width && a_._height == b_._height; }
		public static bool operator !=(Rect a_, Rect b_) { return !(a_ == b_); }
		public override bool Equals(object other_) { return other_ is Rect && this == (Rect)other_; }
		public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", _x.ToString("F2", c), _y.ToString("F2", c), _width.ToString("F2", c), _height.ToString("F2", c));
		}
	}
}
