// Stand-in for the Antares bezier curve's segment: one cubic bezier piece between two points.
using UnityEngine;

namespace Antares
{
	/// <summary>A cubic bezier segment from Start to End, shaped by two tangent handles.</summary>
	public class BezierCurveSegment
	{
		public Vector3 Start;
		public Vector3 StartTangent;
		public Vector3 EndTangent;
		public Vector3 End;

		public BezierCurveSegment(Vector3 start_, Vector3 startTangent_, Vector3 endTangent_, Vector3 end_)
		{
			Start = start_;
			StartTangent = startTangent_;
			EndTangent = endTangent_;
			End = end_;
		}

		/// <summary>The point at parameter t_ (0 at Start, 1 at End).</summary>
		public Vector3 GetInterpolatedPoint(float t_)
		{
			float u = 1f - t_;
			return Start * (u * u * u) + StartTangent * (3f * u * u * t_) + EndTangent * (3f * u * t_ * t_) + End * (t_ * t_ * t_);
		}

		/// <summary>
		/// The direction of travel at parameter t_, of length 1 (the derivative, normalized). Where
		/// the derivative vanishes (a handle on its end point), the chord's direction.
		/// </summary>
		public Vector3 GetInterpolatedVelocity(float t_)
		{
			float u = 1f - t_;
			Vector3 velocity = (StartTangent - Start) * (3f * u * u) + (EndTangent - StartTangent) * (6f * u * t_) + (End - EndTangent) * (3f * t_ * t_);
			if (velocity.sqrMagnitude < 1e-12f)
			{
				velocity = End - Start;
			}
			return velocity.normalized;
		}
	}
}
