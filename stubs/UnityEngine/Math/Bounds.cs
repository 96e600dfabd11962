// Stand-in for Unity's Bounds: an axis-aligned box (renderer and collider bounds).
namespace UnityEngine
{
	/// <summary>An axis-aligned box from its center and extents (half size), as in Unity.</summary>
	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center_, Vector3 size_) { _center = center_; _extents = size_ * 0.5f; }

		public Vector3 center { get { return _center; } }
		public Vector3 size { get { return _extents * 2f; } }
		public Vector3 extents { get { return _extents; } }
		public Vector3 min { get { return _center - _extents; } }
		public Vector3 max { get { return _center + _extents; } }

		public override bool Equals(object other_)
		{
			return other_ is Bounds && _center == ((Bounds)other_)._center && _extents == ((Bounds)other_)._extents;
		}
		public override int GetHashCode() { return _center.GetHashCode() ^ (_extents.GetHashCode() << 2); }

		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", _center, _extents); }
	}
}
