/*
 * A projectile that flies from its spot to a companion, heals it on arrival, then snaps back and
 * recharges. Its states cycle from RECHARGING to IDLE after RechargingTime seconds, to LAUNCHING
 * through Launch, and back to RECHARGING. The target's CaringInProgress is raised by the care
 * amount at launch and lowered on arrival, just before Care is applied. When not launching, it
 * destroys itself once its creator is gone.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_DocBubble")]
public class RALSAVO_DocBubble : MonoBehaviour
{
	[SerializeField]	private	GameObject 	_inFXPrefab;
	[SerializeField]	private GameObject 	_loopFXPrefab;

	private	Vector3					_dest;
	private	float					_interpolationAmount;
	private	RALSAVO_BasicCompanion					_target;

	private	float					_velocity;
	private	int						_care;
	private	GameObject				_creator;
	private	float					_rechargingTime;

	private	float					_invLength;
	private	Vector3					_launchPos;

	private	GameObject				_inFx;
	private GameObject				_loopFx;

	private enum State
	{
		RECHARGING	= 0,
		IDLE		= 1,
		LAUNCHING	= 2
	}
	
	private	State 					_state;

	
	public	float 		Velocity {get{return _velocity;} set{_velocity = value;}}
	public	GameObject	Creator{get{return _creator;} set{_creator = value;}}
	public	float		RechargingTime{get{return _rechargingTime;} set{_rechargingTime = value;}}
	/// <summary>
	/// True only between the end of a recharge and the next launch.
	/// </summary>
	public	bool		Available{get{return _state == State.IDLE;}}
	public	bool		Rotating{get{return _state != State.LAUNCHING;}}
	public	float		ScaleCoeff   {get; set;}

	
	
	void Start() 
	{
		_state = State.RECHARGING;
		StartCoroutine(RechargCoroutine());
	}	
	
	public void Launch(RALSAVO_BasicCompanion target_, int care_)
	{		
		if(!target_)
		{
			return;
		}

		_target				= target_;
		_care				= care_;
		_state 				= State.LAUNCHING;
		_interpolationAmount= 0;
		// Aims at half the target's height above its base. The destination is fixed at launch and
		// doesn't follow a moving target.
		_dest				= _target.transform.position + new Vector3(0.0f, _target.Height * 0.5f, 0.0f);
		_launchPos			= this.transform.position;
		// The inverse distance turns speed into a fraction of the path per second. For example, a
		// velocity of 5 over a 10-unit path adds 0.5 per second and arrives after 2 seconds.
		_invLength			= 1.0f / (_dest - _launchPos).magnitude;
		
		_target.CaringInProgress +=_care;
	}
		

	private IEnumerator RechargCoroutine()
	{	
		
		if(_inFXPrefab)
		{
			// FX objects are created on the first recharge and reused on later ones.
			if(null == _inFx)
			{
				_inFx = (GameObject) Instantiate(_inFXPrefab, transform.position, Quaternion.identity);
				_inFx.transform.parent = transform;
				_inFx.transform.localScale *= ScaleCoeff;
			}
			
			_inFx.SetActiveRecursively(true);
			_inFx.animation.Play();
		}
		
		yield	return	new	WaitForSeconds(_rechargingTime);
		_state = State.IDLE;
		
		if(_inFx)
		{
			_inFx.animation.Stop();
			_inFx.SetActiveRecursively(false);
		}

		if(_loopFXPrefab)
		{
			if(null == _loopFx)
			{
				_loopFx = (GameObject)Instantiate(_loopFXPrefab, transform.position, Quaternion.identity);
				_loopFx.transform.parent = transform;
				_loopFx.transform.localScale *= ScaleCoeff;			
			}

			_loopFx.SetActiveRecursively(true);
			_loopFx.animation.Play();
		}
	}
		
	private void	Update()
	{
		switch (_state)
		{
		case State.LAUNCHING:
			{
				_interpolationAmount += Time.deltaTime * _velocity * _invLength;
				transform.position = Vector3.Lerp(_launchPos, _dest, _interpolationAmount);

				// Amounts above 1 are not clamped, but the Lerp result caps at the destination.
				if(_interpolationAmount >= 1)
				{
					if(_target)
					{
						_target.CaringInProgress -=_care;
						_target.Care(_care, true);
					}
					_state = State.RECHARGING;
					if(_loopFx)
					{
						_loopFx.animation.Stop();
						_loopFx.SetActiveRecursively(false);
					}
					// Snaps back to the launch point so the next recharge and launch start from
					// the same place.
					transform.position = _launchPos;
					StartCoroutine(RechargCoroutine());
				}
			}
			break;
		default:
			if(!_creator)
			{
				Destroy(gameObject);
			}
			break;
		}
	}


}
