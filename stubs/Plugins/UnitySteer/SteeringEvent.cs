// Stand-in for UnitySteer's steering events: what a steering raises (e.g. arrival) and the handler type.
namespace UnitySteer.Helpers
{
	/// <summary>Handles an event raised by a steering.</summary>
	public delegate void SteeringEventHandler<T>(SteeringEvent<T> e_);

	/// <summary>An event raised by a steering about a T; its handlers read nothing from it.</summary>
	public class SteeringEvent<T>
	{
	}
}
