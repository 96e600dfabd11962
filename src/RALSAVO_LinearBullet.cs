/*
 * A reusable bullet that homes on its target and damages it on arrival. Launch records the start
 * point. Each Update recomputes the destination from the target's current position plus the offset
 * and advances a 0-to-1 interpolation. On reaching 1, it damages a shadow or companion, and Stop
 * parks it at OUT_OF_SPACE_POS. An idle bullet whose creator is gone destroys itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_LinearBullet")]
public class RALSAVO_LinearBullet : MonoBehaviour {
	
	private	bool					_available;

	private	Vector3					_dest;
	private	float					_interpolationAmount;
	
	private	MonoBehaviour			_target;
	private	Vector3					_targetOffset = new Vector3(0.0F, 0.0F, 0.0F);

	private	float					_velocity;
	private	int						_damage;
	private	GameObject				_creator;
	private	Vector3					_launchPos;

	private	TrailRenderer			_trail;

	
	public	float 		Velocity {get{return _velocity;} set{_velocity = value;}}
	public	int			Damage{get{return _damage;} set{_damage = value;}}
	public	GameObject	Creator{get{return _creator;} set{_creator = value;}}

	
	void Awake() 
	{
		_available						= true;
		// The trail is optional here, and each use of it is null-checked.
		_trail							= GetComponentInChildren<TrailRenderer>();
	}

	public void Launch(MonoBehaviour target_)
	{		
		_target	= target_;
		_available 			= false;
		_interpolationAmount= 0;
		_dest				= _target.transform.position + _targetOffset;
		_launchPos			= this.transform.position;
		
		if(_trail)
		{
			_trail.enabled = true;
		}
	}

	public void Launch(MonoBehaviour target_, Vector3 targetOffset_)
	{
		_targetOffset = targetOffset_;
		this.Launch(target_);
	}
		
	private void Update()
	{

		// Si le creator a ete detruit, on detruit le tir
		if(_available)
		{
			if(!_creator)
			{
				Destroy(gameObject);
			}
		}
		else
		{            
			// Si la cible n'existe plus on stoppe la projection
			if(null == _target)
			{
				Stop();
			}
			else		//compute position
			{
				// The destination follows the target each frame, while the Lerp start stays at the
				// launch point.
				_dest = _target.transform.position + _targetOffset;
				float distanceToDest = Vector3.Distance(_launchPos, _dest);
				
				// The distance is measured again each frame, so the step changes as the target
				// moves. For example, a velocity of 10 adds 2 per second at 5 units but only 0.5
				// at 20 units.
				_interpolationAmount += Time.deltaTime * _velocity / distanceToDest;
				
				//last step
				if(_interpolationAmount >= 1)
				{
	                if (_target is RALSAVO_BasicShadow)
					{
						(_target as RALSAVO_BasicShadow).AddDirectLightDamage(_damage);
					}
					else
					{
						(_target as RALSAVO_BasicCompanion).Life -= _damage; 
					}
                    Stop();
				}
				else
				{
		            //change pos
		            transform.position = Vector3.Lerp(_launchPos, _dest, _interpolationAmount);					
		
					// Keeps the bullet turned toward the main camera while it flies.
					transform.LookAt(Camera.main.transform.position);
						
				}
			}
		}
	}
	
	private void Stop()
	{
		if(_trail)
		{
			_trail.enabled = false;
		}
		transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
		_available = true;		
		_interpolationAmount = 0;				// Reset interpolation
	}
}
