// Stand-in for UnitySteer's Steering: a behaviour giving its vehicle a force each fixed step.
using UnityEngine;

/// <summary>
/// One steering behaviour of the vehicle on the same object. Subclasses say, in CalculateForce,
/// the acceleration they want; a disabled steering is not asked.
/// </summary>
public class Steering : MonoBehaviour
{
	private Vehicle _vehicle;

	public Vehicle Vehicle
	{
		get
		{
			if (_vehicle == null)
			{
				_vehicle = GetComponent<Vehicle>();
			}
			return _vehicle;
		}
	}

	protected internal virtual Vector3 CalculateForce()
	{
		return Vector3.zero;
	}
}
