// Stand-in for UnitySteer's Vehicle: the moving object's speed, its limit and whether it may move.
using UnityEngine;

/// <summary>
/// An object that moves forward at Speed, never faster than MaxSpeed; its velocity is its forward
/// direction times its speed. AutonomousVehicle moves it by its steerings.
/// </summary>
public class Vehicle : MonoBehaviour
{
	[SerializeField] private float _maxSpeed = 1f;
	private float _speed;
	private bool _canMove = true;

	public float MaxSpeed
	{
		get { return _maxSpeed; }
		set { _maxSpeed = Mathf.Max(0f, value); }
	}

	public float Speed
	{
		get { return _speed; }
		set { _speed = Mathf.Clamp(value, 0f, _maxSpeed); }
	}

	public Vector3 Velocity { get { return transform.forward * _speed; } }

	/// <summary>While false the vehicle stays where it is.</summary>
	public bool CanMove
	{
		get { return _canMove; }
		set { _canMove = value; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}
}
