// Stand-in for UnitySteer's AutonomousVehicle: moves each fixed step by the sum of its steering forces.
using UnityEngine;

/// <summary>
/// A vehicle driven by the Steering components on its object. Each fixed step, while CanMove, the
/// forces of the enabled steerings are added up and taken as an
/// acceleration; the new velocity, limited to MaxSpeed, moves the object and turns it to face
/// where it goes.
/// </summary>
public class AutonomousVehicle : Vehicle
{
	private Vector3 _lastAppliedVelocity;

	/// <summary>The velocity the last fixed step moved the object by (zero while it cannot move).</summary>
	public Vector3 LastAppliedVelocity { get { return _lastAppliedVelocity; } }

	public virtual void FixedUpdate()
	{
		if (!CanMove)
		{
			_lastAppliedVelocity = Vector3.zero;
			return;
		}

		Vector3 force = Vector3.zero;
		foreach (Steering steering in GetComponents<Steering>())
		{
			if (steering.enabled)
			{
				force += steering.CalculateForce();
			}
		}

		float deltaTime = Time.fixedDeltaTime;
		Vector3 velocity = Vector3.ClampMagnitude(Velocity + force * deltaTime, MaxSpeed);
		float speed = velocity.magnitude;
		if (speed > 1e-5f)
		{
			transform.forward = velocity / speed;
		}
		Speed = speed;
		transform.position += velocity * deltaTime;
		_lastAppliedVelocity = velocity;
	}
}
