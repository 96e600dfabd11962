// Stand-in for the Antares bezier curve's segment: one cubic bezier piece between two points.
using UnityEngine;

namespace Antares
{
	/// <summary>A cubic bezier segment from a start to an end point, shaped by two tangent handles.</summary>
	public class BezierCurveSegment
	{
		private readonly Vector3 _start;
		private readonly Vector3 _startTangent;
		private readonly Vector3 _endTangent;
		private readonly Vector3 _end;

		public BezierCurveSegment(Vector3 start_, Vector3 startTangent_, Vector3 endTangent_, Vector3 end_)
		{
			_start = start_;
			_startTangent = startTangent_;
			_endTangent = endTangent_;
			_end = end_;
		}

		/// <summary>The point at parameter t_ (0 at its start, 1 at its end).</summary>
		public Vector3 GetInterpolatedPoint(float t_)
		{
			float u = 1f - t_;
			return _start * (u * u * u) + _startTangent * (3f * u * u * t_) + _endTangent * (3f * u * t_ * t_) + _end * (t_ * t_ * t_);
		}

		/// <summary>
		/// The direction of travel at parameter t_, of length 1 (the derivative, normalized). Where
		/// the derivative vanishes (a handle on its end point), the chord's direction.
		/// </summary>
		public Vector3 GetInterpolatedVelocity(float t_)
		{
			float u = 1f - t_;
			Vector3 velocity = (_startTangent - _start) * (3f * u * u) + (_endTangent - _startTangent) * (6f * u * t_) + (_end - _endTangent) * (3f * t_ * t_);
			if (velocity.sqrMagnitude < 1e-12f)
			{
				velocity = _end - _start;
			}
			return velocity.normalized;
		}
	}
}
