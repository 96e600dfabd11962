// Stand-in for UnitySteer's steering events: what a steering raises (e.g. arrival) and the handler type.
namespace UnitySteer.Helpers
{
	/// <summary>Handles an event raised by a steering.</summary>
	public delegate void SteeringEventHandler<T>(SteeringEvent<T> e_);

	/// <summary>An event raised by a steering: who it concerns, what happened, and a detail.</summary>
	public class SteeringEvent<T>
	{
		public SteeringEvent(T sender_, string action_, object parameter_)
		{
			Sender = sender_;
			Action = action_;
			Parameter = parameter_;
		}

		public T Sender { get; private set; }
		public string Action { get; private set; }
		public object Parameter { get; private set; }
	}
}
