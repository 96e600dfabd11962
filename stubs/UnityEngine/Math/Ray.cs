// Stand-in for Unity's Ray and Plane: a half-line and an infinite plane, with real geometry.
using System;

namespace UnityEngine
{
	/// <summary>A half-line from origin along a normalized direction, as in Unity.</summary>
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin_, Vector3 direction_) { _origin = origin_; _direction = direction_.normalized; }

		public Vector3 origin { get { return _origin; } set { _origin = value; } }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }

		public Vector3 GetPoint(float distance_) { return _origin + _direction * distance_; }

		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", _origin, _direction); }
	}

	/// <summary>A plane: the points p with Dot(normal, p) + distance = 0, as in Unity.</summary>
	public struct Plane
	{
		private Vector3 _normal;
		private float _distance;

		public Plane(Vector3 inNormal_, Vector3 inPoint_) { _normal = inNormal_.normalized; _distance = -Vector3.Dot(_normal, inPoint_); }
		public Plane(Vector3 inNormal_, float d_) { _normal = inNormal_.normalized; _distance = d_; }

		public Vector3 normal { get { return _normal; } set { _normal = value; } }
		public float distance { get { return _distance; } set { _distance = value; } }

		/// <summary>Signed distance: positive on the side the normal points to.</summary>
		public float GetDistanceToPoint(Vector3 point_) { return Vector3.Dot(_normal, point_) + _distance; }
		public bool GetSide(Vector3 point_) { return GetDistanceToPoint(point_) > 0f; }

		/// <summary>Distance along the ray to the plane; false (enter 0) when parallel, false with a negative enter when behind.</summary>
		public bool Raycast(Ray ray_, out float enter_)
		{
			float vdot = Vector3.Dot(ray_.direction, _normal);
			float ndot = -Vector3.Dot(ray_.origin, _normal) - _distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter_ = 0f;
				return false;
			}
			enter_ = ndot / vdot;
			return enter_ > 0f;
		}
	}
}
