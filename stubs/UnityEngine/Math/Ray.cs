// Stand-in for Unity's Ray and Plane: a half-line and an infinite plane, with real geometry.
namespace UnityEngine
{
	/// <summary>A half-line from origin along a normalized direction, as in Unity.</summary>
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin_, Vector3 direction_) { _origin = origin_; _direction = direction_.normalized; }

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }

		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", _origin, _direction); }
	}

	/// <summary>A plane: the points p with Dot(normal, p) + distance = 0, as in Unity.</summary>
	public struct Plane
	{
		private Vector3 _normal;
		private float _distance;

		public Plane(Vector3 inNormal_, Vector3 inPoint_) { _normal = inNormal_.normalized; _distance = -Vector3.Dot(_normal, inPoint_); }

		public Vector3 normal { get { return _normal; } }

		/// <summary>Signed distance: positive on the side the normal points to.</summary>
		public float GetDistanceToPoint(Vector3 point_) { return Vector3.Dot(_normal, point_) + _distance; }
	}
}
