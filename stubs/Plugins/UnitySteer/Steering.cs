// Stand-in for UnitySteer's Steering: a behaviour giving its vehicle a force each fixed step.
using UnityEngine;

/// <summary>
/// One steering behaviour of the vehicle on the same object. Subclasses say, in CalculateForce,
/// the acceleration they want; a disabled steering is not asked.
/// </summary>
public class Steering : MonoBehaviour
{
	private Vehicle _vehicle;

	/// <summary>How much this steering's force counts in the sum.</summary>
	public float Weight = 1f;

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

	protected virtual Vector3 CalculateForce()
	{
		return Vector3.zero;
	}

	internal Vector3 WeighedForce()
	{
		return CalculateForce() * Weight;
	}
}
