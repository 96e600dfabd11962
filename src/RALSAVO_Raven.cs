using UnityEngine;

/// <summary>
/// One of the ravens of a RALSAVO_RavensShadow. It circles its creator at the creator's orbit
/// radius and offset, the ravens spaced evenly by ID; launched, it dives at a companion along a
/// curve bent by the creator's path angle, and the first raven (ID 0) gives the companion the
/// creator's light penalty on the hit. Then it flies back to its place around the creator, its
/// trail off until the creator turns it on again.
/// </summary>
[AddComponentMenu("Scripts/Shadows/RALSAVO_Raven")]
[RequireComponent(typeof(TrailRenderer))]
public class RALSAVO_Raven : MonoBehaviour
{
	private enum State { Orbiting, Diving, Returning }

	private float _velocity;
	private float _beatAroundVelocity;
	private int _id;
	private RALSAVO_RavensShadow _creator;
	private TrailRenderer _trail;

	private State _state = State.Orbiting;
	/// <summary>
	/// Angle of the raven on its orbit, in degrees.
	/// </summary>
	private float _angle;

	private RALSAVO_BasicCompanion _target;
	private Vector3 _diveStart;
	private Vector3 _diveControl;
	private float _diveDuration;
	private float _diveProgress;
	private float _stunDuration;
	private float _stunRangeCoeff;

	/// <summary>
	/// Speed of the dive and of the way back, in units per second.
	/// </summary>
	public float Velocity
	{
		get { return _velocity; }
		set { _velocity = value; }
	}

	/// <summary>
	/// Angular speed on the orbit, in radians per second.
	/// </summary>
	public float BeatAroundVelocity
	{
		get { return _beatAroundVelocity; }
		set { _beatAroundVelocity = value; }
	}

	public int ID
	{
		get { return _id; }
		set { _id = value; }
	}

	public RALSAVO_RavensShadow Creator
	{
		get { return _creator; }
		set { _creator = value; }
	}

	public TrailRenderer Trail
	{
		get { return _trail; }
	}

	void Awake()
	{
		_trail = GetComponent<TrailRenderer>();
	}

	void Update()
	{
		switch (_state)
		{
		case State.Orbiting:
			if (!_creator)
			{
				Destroy(gameObject);
				return;
			}
			_angle += _beatAroundVelocity * Mathf.Rad2Deg * Time.deltaTime;
			MoveTo(OrbitPosition());
			break;
		case State.Diving:
			Dive();
			break;
		case State.Returning:
			Return();
			break;
		}
	}

	/// <summary>
	/// Puts the raven at its place on the orbit: ID out of the creator's NbRavensInOrbit of a turn.
	/// </summary>
	public void InitializePositionAroundCreator()
	{
		_state = State.Orbiting;
		_angle = _id * 360.0f / Mathf.Max(1, _creator.NbRavensInOrbit);
		transform.position = OrbitPosition();
	}

	public void Launch(RALSAVO_BasicCompanion target_)
	{
		_target = target_;
		// Read now, so the hit still carries them if the creator dies during the dive.
		_stunDuration = _creator.StunDuration;
		_stunRangeCoeff = _creator.StunRangeCoeff;

		_diveStart = transform.position;
		Vector3 end = TargetPosition();
		// The ravens' curves fan out around the straight line, e.g. -30, 0 and 30 degrees for
		// three ravens and a path angle of 30.
		float pathAngle = _creator.RavenPathAngle * (_id - (_creator.NbRavensInOrbit - 1) * 0.5f);
		_diveControl = _diveStart + Quaternion.AngleAxis(pathAngle, Vector3.up) * ((end - _diveStart) * 0.5f);
		// The same for every raven of the creator, so they hit together.
		_diveDuration = Vector3.Distance(_diveStart, end) / _velocity;
		_diveProgress = 0.0f;
		_state = State.Diving;
	}

	private void Dive()
	{
		if (!_target)
		{
			StartReturn();
			return;
		}

		Vector3 end = TargetPosition();
		_diveProgress += (_diveDuration > 0.0f ? Time.deltaTime / _diveDuration : 1.0f);
		if (_diveProgress >= 1.0f)
		{
			transform.position = end;
			Hit();
			return;
		}

		float t = _diveProgress;
		MoveTo((1 - t) * (1 - t) * _diveStart + 2 * (1 - t) * t * _diveControl + t * t * end);
	}

	private void Hit()
	{
		// One raven carries the penalty, so the companion's light zone is reduced once per attack.
		if (_id == 0 && !_target.Protected)
		{
			_target.ReduceLightZoneBriefly(_stunDuration, _stunRangeCoeff, true);
		}
		_trail.enabled = false;
		StartReturn();
	}

	private void StartReturn()
	{
		_target = null;
		if (!_creator)
		{
			Destroy(gameObject);
			return;
		}
		_state = State.Returning;
	}

	private void Return()
	{
		if (!_creator)
		{
			Destroy(gameObject);
			return;
		}

		_angle += _beatAroundVelocity * Mathf.Rad2Deg * Time.deltaTime;
		Vector3 place = OrbitPosition();
		Vector3 offset = place - transform.position;
		float step = _velocity * Time.deltaTime;
		if (offset.magnitude <= step)
		{
			transform.parent = _creator.AttachPoint;
			transform.position = place;
			_state = State.Orbiting;
			return;
		}
		MoveTo(transform.position + offset.normalized * step);
	}

	/// <summary>
	/// Point of the orbit at the current angle, around the creator's attach point (or the creator
	/// when it has none) and scaled with it.
	/// </summary>
	private Vector3 OrbitPosition()
	{
		Transform center = _creator.AttachPoint ? _creator.AttachPoint : _creator.transform;
		Vector3 local = _creator.RavenOffset + Quaternion.AngleAxis(_angle, Vector3.up) * new Vector3(0, 0, _creator.RavenOrbitRadius);
		return center.TransformPoint(local);
	}

	private Vector3 TargetPosition()
	{
		return _target.transform.position + new Vector3(0, _target.Height, 0);
	}

	/// <summary>
	/// Moves the raven, facing the way it goes.
	/// </summary>
	private void MoveTo(Vector3 position_)
	{
		Vector3 direction = position_ - transform.position;
		if (direction.sqrMagnitude > 0.0f)
		{
			transform.rotation = Quaternion.LookRotation(direction);
		}
		transform.position = position_;
	}
}
