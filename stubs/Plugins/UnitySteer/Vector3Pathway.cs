// Stand-in for UnitySteer's Vector3Pathway: a path through points, with a radius, measured along its length.
using UnityEngine;

namespace UnitySteer
{
	/// <summary>
	/// A path of straight pieces through the given points, in order; a cyclic path also goes from the
	/// last point back to the first. Distances along it start at its first point.
	/// </summary>
	public class Vector3Pathway
	{
		private readonly Vector3[] _points;
		/// <summary>Distance along the path at each point.</summary>
		private readonly float[] _distances;

		public Vector3Pathway(C5.IList<Vector3> points_, float radius_, bool cyclic_)
		{
			int count = points_.Count;
			_points = new Vector3[cyclic_ && count > 0 ? count + 1 : count];
			for (int i = 0; i < count; i++)
			{
				_points[i] = points_[i];
			}
			if (_points.Length > count)
			{
				_points[count] = points_[0];
			}

			_distances = new float[_points.Length];
			for (int i = 1; i < _points.Length; i++)
			{
				_distances[i] = _distances[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
			}
			Radius = radius_;
		}

		/// <summary>How far from its line a follower is still on the path.</summary>
		internal float Radius { get; private set; }

		public Vector3 FirstPoint { get { return _points[0]; } }
		internal float TotalPathLength { get { return _distances.Length == 0 ? 0f : _distances[_distances.Length - 1]; } }

		/// <summary>The point of the path nearest to point_.</summary>
		public Vector3 GetNearestCurvePoint(Vector3 point_)
		{
			float along;
			return Nearest(point_, out along);
		}

		/// <summary>The distance along the path of the path's point nearest to point_.</summary>
		internal float MapPointToPathDistance(Vector3 point_)
		{
			float along;
			Nearest(point_, out along);
			return along;
		}

		/// <summary>The point at that distance along the path, kept within its ends.</summary>
		internal Vector3 MapPathDistanceToPoint(float distance_)
		{
			if (_points.Length == 1 || distance_ <= 0f)
			{
				return _points[0];
			}
			for (int i = 1; i < _points.Length; i++)
			{
				if (distance_ <= _distances[i])
				{
					float length = _distances[i] - _distances[i - 1];
					float t = length > 0f ? (distance_ - _distances[i - 1]) / length : 0f;
					return Vector3.Lerp(_points[i - 1], _points[i], t);
				}
			}
			return _points[_points.Length - 1];
		}

		private Vector3 Nearest(Vector3 point_, out float along_)
		{
			Vector3 best = _points[0];
			along_ = 0f;
			float bestSqr = (point_ - best).sqrMagnitude;
			for (int i = 1; i < _points.Length; i++)
			{
				Vector3 start = _points[i - 1];
				Vector3 segment = _points[i] - start;
				float lengthSqr = segment.sqrMagnitude;
				float t = lengthSqr > 0f ? Mathf.Clamp01(Vector3.Dot(point_ - start, segment) / lengthSqr) : 0f;
				Vector3 onSegment = start + segment * t;
				float sqr = (point_ - onSegment).sqrMagnitude;
				if (sqr < bestSqr)
				{
					bestSqr = sqr;
					best = onSegment;
					along_ = _distances[i - 1] + (_distances[i] - _distances[i - 1]) * t;
				}
			}
			return best;
		}
	}
}
