// Stand-in for the Antares bezier curve component: a path of cubic bezier segments giving its points.
using Antares;
using UnityEngine;

/// <summary>
/// A curve made of cubic bezier segments laid end to end, in world space. _customValue is a free
/// number the level gives each curve.
/// </summary>
public class AntaresBezierCurve : MonoBehaviour
{
	/// <summary>Points taken on each segment by GetCurvePoints.</summary>
	private const int PointsPerSegment = 10;

	public float _customValue;

	/// <summary>The segments, in order; each starts where the previous ends.</summary>
	public BezierCurveSegment[] Segments = new BezierCurveSegment[0];

	/// <summary>
	/// Points along the curve from its start to its end: the first segment's start, then
	/// PointsPerSegment evenly spaced parameters on each segment, its end included. None for an
	/// empty curve.
	/// </summary>
	public Vector3[] GetCurvePoints()
	{
		if (Segments.Length == 0)
		{
			return new Vector3[0];
		}

		Vector3[] points = new Vector3[1 + Segments.Length * PointsPerSegment];
		points[0] = Segments[0].GetInterpolatedPoint(0f);
		int index = 1;
		foreach (BezierCurveSegment segment in Segments)
		{
			for (int i = 1; i <= PointsPerSegment; i++)
			{
				points[index++] = segment.GetInterpolatedPoint((float)i / PointsPerSegment);
			}
		}
		return points;
	}
}
