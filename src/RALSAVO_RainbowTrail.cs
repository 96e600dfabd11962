using System.Collections;
using UnityEngine;

/// <summary>
/// Projectile of the Rainbow: it flies along a ballistic arc (horizontal speed VelocityX, Gravity)
/// to its target's head, deals the next light damage of Damages on the hit, and for each rebound
/// goes on to the next target its RALSAVO_ReboundDetector finds near the hit, never one already
/// hit. When the chain ends it is parked out of space until its next launch.
/// </summary>
[AddComponentMenu("Scripts/Companions/RALSAVO_RainbowTrail")]
[RequireComponent(typeof(RALSAVO_ReboundDetector))]
public class RALSAVO_RainbowTrail : MonoBehaviour
{
	/// <summary>
	/// Radius around a hit in which the next target of a rebound is searched.
	/// </summary>
	[SerializeField] private float _reboundRadius = 5.0f;
	[SerializeField] private float _burstFXLifetime = 2.0f;

	private int[] _damages;
	private float _velocityX;
	private float _gravity;
	private bool _corrected;
	private RALSAVO_BasicCompanion _creator;
	private GameObject _sphereFXPrefab;
	private GameObject _burstFXPrefab;

	private RALSAVO_ReboundDetector _reboundDetector;
	private TrailRenderer _trail;
	private GameObject _sphereFX;

	/// <summary>
	/// Light damage of each hit in order: the first target takes [0], the first rebound [1]...;
	/// hits beyond the array take its last value.
	/// </summary>
	public int[] Damages
	{
		get { return _damages; }
		set { _damages = value; }
	}

	public float VelocityX
	{
		get { return _velocityX; }
		set { _velocityX = value; }
	}

	public float Gravity
	{
		get { return _gravity; }
		set { _gravity = value; }
	}

	/// <summary>
	/// When set, each arc follows its target's head as it moves; otherwise it lands where the head
	/// was when the arc began.
	/// </summary>
	public bool Corrected
	{
		get { return _corrected; }
		set { _corrected = value; }
	}

	public RALSAVO_BasicCompanion Creator
	{
		get { return _creator; }
		set { _creator = value; }
	}

	public GameObject SphereFXPrefab
	{
		get { return _sphereFXPrefab; }
		set { _sphereFXPrefab = value; }
	}

	public GameObject BurstFXPrefab
	{
		get { return _burstFXPrefab; }
		set { _burstFXPrefab = value; }
	}

	void Awake()
	{
		_reboundDetector = GetComponent<RALSAVO_ReboundDetector>();
		_trail = GetComponentInChildren<TrailRenderer>();
		if (_trail)
		{
			_trail.enabled = false;
		}
	}

	/// <summary>
	/// A point along the direction the trail leaves in when launched from here at the target's
	/// head; ahead of the trail when there is no target.
	/// </summary>
	public Vector3 PrecalculateDirection(RALSAVO_BasicShadow target_)
	{
		if (!target_)
		{
			return transform.position + transform.forward;
		}

		Vector3 start = transform.position;
		Vector3 end = target_.HeadPosition;
		float duration = FlightDuration(start, end);
		if (duration <= 0.0f)
		{
			return end;
		}
		// Speed at the start of the arc that ArcPoint follows.
		Vector3 velocity = (end - start) / duration + Vector3.up * (0.5f * _gravity * duration);
		return start + velocity;
	}

	/// <summary>
	/// Fires from where the trail stands at the target, aiming at targetPosition_ (its head); with
	/// no target it still flies there and bursts. rebounds_ more targets are hit after the first.
	/// Launching a trail still in flight starts it over.
	/// </summary>
	public void Launch(RALSAVO_BasicShadow target_, Vector3 targetPosition_, int rebounds_)
	{
		StopAllCoroutines();

		_reboundDetector.Creator = _creator;
		_reboundDetector.Radius = _reboundRadius;
		_reboundDetector.ClearPreviousTargets();

		if (!_sphereFX && _sphereFXPrefab)
		{
			_sphereFX = (GameObject)Instantiate(_sphereFXPrefab, transform.position, transform.rotation);
			_sphereFX.transform.parent = transform;
		}
		if (_trail)
		{
			_trail.enabled = true;
		}

		StartCoroutine(FlightCoroutine(target_, targetPosition_, rebounds_));
	}

	private IEnumerator FlightCoroutine(RALSAVO_BasicShadow target_, Vector3 targetPosition_, int rebounds_)
	{
		RALSAVO_BasicShadow target = target_;
		Vector3 end = targetPosition_;

		for (int hit = 0; ; ++hit)
		{
			Vector3 start = transform.position;
			float duration = FlightDuration(start, end);
			float elapsed = 0.0f;
			while (elapsed < duration)
			{
				yield return null;
				elapsed += Time.deltaTime;
				if (_corrected && target)
				{
					end = target.HeadPosition;
				}
				transform.position = ArcPoint(start, end, duration, Mathf.Min(elapsed / duration, 1.0f));
			}
			transform.position = end;

			if (_burstFXPrefab)
			{
				GameObject burst = (GameObject)Instantiate(_burstFXPrefab, end, Quaternion.identity);
				Destroy(burst, _burstFXLifetime);
			}

			if (target)
			{
				target.AddDirectLightDamage(_damages[Mathf.Min(hit, _damages.Length - 1)]);
				_reboundDetector.AddPreviousTarget(target);
			}

			// The detector reads its creator's priorities, so the chain ends with the Rainbow.
			if (hit >= rebounds_ || !_creator || !_reboundDetector.FindNewTarget())
			{
				break;
			}
			target = _reboundDetector.Target;
			end = target.HeadPosition;
		}

		if (_trail)
		{
			_trail.enabled = false;
		}
		transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
	}

	/// <summary>
	/// Time of the arc: horizontal distance over VelocityX.
	/// </summary>
	private float FlightDuration(Vector3 start_, Vector3 end_)
	{
		Vector3 offset = end_ - start_;
		offset.y = 0.0f;
		return _velocityX > 0.0f ? offset.magnitude / _velocityX : 0.0f;
	}

	/// <summary>
	/// Point of the ballistic arc from start_ to end_ lasting duration_, at ratio_ of its time: the
	/// straight line raised by the height gravity gives, 0.5 * Gravity * t * (duration - t).
	/// </summary>
	private Vector3 ArcPoint(Vector3 start_, Vector3 end_, float duration_, float ratio_)
	{
		Vector3 point = Vector3.Lerp(start_, end_, ratio_);
		point.y += 0.5f * _gravity * duration_ * duration_ * ratio_ * (1.0f - ratio_);
		return point;
	}
}
