// Stand-in for Unity's Bounds: an axis-aligned box (renderer and collider bounds).
namespace UnityEngine
{
	/// <summary>An axis-aligned box from its center and extents (half size), as in Unity.</summary>
	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center_, Vector3 size_) { _center = center_; _extents = size_ * 0.5f; }

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min_, Vector3 max_)
		{
			_extents = (max_ - min_) * 0.5f;
			_center = min_ + _extents;
		}

		/// <summary>True for a point inside or on the box.</summary>
		public bool Contains(Vector3 point_)
		{
			Vector3 lo = min, hi = max;
			return point_.x >= lo.x && point_.x <= hi.x && point_.y >= lo.y && point_.y <= hi.y && point_.z >= lo.z && point_.z <= hi.z;
		}

		/// <summary>True when the two boxes overlap or touch.</summary>
		public bool Intersects(Bounds other_)
		{
			Vector3 lo = min, hi = max, olo = other_.min, ohi = other_.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		public void Encapsulate(Vector3 point_) { SetMinMax(Vector3.Min(min, point_), Vector3.Max(max, point_)); }
		public void Encapsulate(Bounds bounds_) { Encapsulate(bounds_.min); Encapsulate(bounds_.max); }

		public static bool operator ==(Bounds a_, Bounds b_) { return a_._center == b_._center && a_._extents == b_._extents; }
		public static bool operator !=(Bounds a_, Bounds b_) { return !(a_ == b_); }
		public override bool Equals(object other_) { return other_ is Bounds && this == (Bounds)other_; }
		public override int GetHashCode() { return _center.GetHashCode() ^ (_extents.GetHashCode() << 2); }

		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", _center, _extents); }
	}
}
