// Stand-in for UnitySteer's SteerForSeparation: pushes the vehicle away from vehicles too close to it.
using System;
using UnityEngine;

/// <summary>
/// Keeps the vehicle apart from its neighbours: every other vehicle closer than ComfortDistance
/// pushes it straight away, the harder the closer (up to MaxSpeed per second at contact).
/// </summary>
public class SteerForSeparation : Steering
{
	private const float ComfortDistance = 1f;

	/// <summary>The active vehicles, gathered once per fixed step for all separations.</summary>
	private static UnityEngine.Object[] _vehicles;
	private static float _gatheredAt = -1f;

	protected internal override Vector3 CalculateForce()
	{
		if (_vehicles == null || _gatheredAt != Time.fixedTime || Array.IndexOf(_vehicles, Vehicle) < 0)
		{
			_vehicles = FindObjectsOfType(typeof(Vehicle));
			_gatheredAt = Time.fixedTime;
		}

		Vector3 position = transform.position;
		Vector3 push = Vector3.zero;
		foreach (UnityEngine.Object found in _vehicles)
		{
			Vehicle other = (Vehicle)found;
			if (other == Vehicle || other == null)
			{
				continue;
			}

			Vector3 offset = position - other.transform.position;
			float distance = offset.magnitude;
			if (distance < ComfortDistance && distance > 1e-5f)
			{
				push += offset / distance * ((ComfortDistance - distance) / ComfortDistance);
			}
		}
		return push * Vehicle.MaxSpeed;
	}
}
