// Stand-in for UnitySteer's SteerForPathSimplified: follows a Vector3Pathway and tells when its end is reached.
using UnitySteer;
using UnitySteer.Helpers;
using UnityEngine;

/// <summary>
/// Steers the vehicle along Path, toward a point ahead of its own on the path (as far ahead as
/// PredictionTime seconds at its speed, at least the path's radius). Once the vehicle is within
/// the path's radius of the end, it brakes and OnArrival is raised, once per path.
/// </summary>
public class SteerForPathSimplified : Steering
{
	private const float PredictionTime = 1f;

	private Vector3Pathway _path;
	private bool _arrived;

	/// <summary>Called when the vehicle reaches the end of its path.</summary>
	public SteeringEventHandler<Vehicle> OnArrival;

	/// <summary>The path to follow; setting it starts following from the vehicle's place on it.</summary>
	public Vector3Pathway Path
	{
		get { return _path; }
		set
		{
			_path = value;
			_arrived = false;
		}
	}

	protected internal override Vector3 CalculateForce()
	{
		if (_path == null)
		{
			return Vector3.zero;
		}

		if (!_arrived)
		{
			Vector3 position = transform.position;
			float along = _path.MapPointToPathDistance(position);
			if (along < _path.TotalPathLength - _path.Radius)
			{
				float ahead = Mathf.Max(Vehicle.Speed * PredictionTime, _path.Radius);
				Vector3 target = _path.MapPathDistanceToPoint(along + ahead);
				Vector3 desiredVelocity = (target - position).normalized * Vehicle.MaxSpeed;
				return desiredVelocity - Vehicle.Velocity;
			}

			_arrived = true;
			if (OnArrival != null)
			{
				OnArrival(new SteeringEvent<Vehicle>());
			}
			if (!_arrived)
			{
				// The handler gave a new path; it is followed from the next step.
				return Vector3.zero;
			}
		}

		// At the end: stop.
		return -Vehicle.Velocity / Time.fixedDeltaTime;
	}
}
