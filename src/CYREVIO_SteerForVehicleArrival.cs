/*
 * Steers the vehicle toward Target with an arrival rule. Beyond slowRadius it asks for the
 * vehicle's full MaxSpeed toward the target, inside that radius the speed shrinks linearly with
 * distance, and within targetRadius it returns no force. The result is the velocity change divided
 * by timeToTarget, capped at maxAcceleration.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Locomotion/CYREVIO_SteerForVehicleArrival")]
public class CYREVIO_SteerForVehicleArrival : Steering
{
    public float    targetRadius;
    public float    slowRadius;
    public float    timeToTarget;
    public float    maxAcceleration;
    private Transform _target;

    public Transform Target
    {
        get { return _target; }
        set { _target = value; }
    }

    protected override Vector3 CalculateForce()
    {
        if (Target == null)
            return Vector3.zero;

        var target = Target.position;

        Vector3    toTarget    = target - transform.position;
        float      distance    = Vector3.Magnitude(toTarget);
        if (distance < targetRadius)
        
            return Vector3.zero;     
        
        float speed;
        if (distance > slowRadius)
            speed   = Vehicle.MaxSpeed;
        else
            speed   = Vehicle.MaxSpeed * distance / slowRadius;
        
        Vector3 desiredVelocity = toTarget.normalized * speed;
        Vector3 acceleration    = (desiredVelocity - Vehicle.Velocity) / timeToTarget;
        if (acceleration.magnitude > maxAcceleration)
            acceleration    = acceleration.normalized * maxAcceleration;

        return acceleration;
    }
}
