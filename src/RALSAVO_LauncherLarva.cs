/*
 * A reusable projectile that flies in a straight line to a point fixed at launch, spinning as it
 * goes, and damages its target on arrival. Update advances a 0-to-1 interpolation each frame. On
 * reaching 1, it deals direct-light damage to a shadow or takes life from a companion, and Stop
 * parks it at OUT_OF_SPACE_POS and marks it available. An idle projectile whose creator is gone
 * destroys itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_LauncherLarva")]
public class RALSAVO_LauncherLarva : MonoBehaviour 
{
	private	bool					_available;

	private	Vector3					_dest;
	private	float					_interpolationAmount;
	
	private	float					_rotationVelocity;
	
	private	MonoBehaviour					_target;
	/// <summary>
	/// Starts at zero and keeps the last offset given, so later single-argument launches reuse it.
	/// </summary>
	private	Vector3					_targetOffset = new Vector3(0.0F, 0.0F, 0.0F);

	private	float					_velocity;
	private	int						_damage;
	private	GameObject				_creator;
	private	Vector3					_launchPos;

	private	TrailRenderer			_trail;

	
	public	float 		Velocity {get{return _velocity;} set{_velocity = value;}}
	public	int			Damage{get{return _damage;} set{_damage = value;}}
	public	GameObject	Creator{get{return _creator;} set{_creator = value;}}
	public	float		RotationVelocity {get{return _rotationVelocity;} set{_rotationVelocity = value;}}
	public	float		InitialTargettingVelocity {get; set;}
	
	
	void Awake() 
	{
		_available						= true;
		_trail							= GetComponentInChildren<TrailRenderer>();
		_trail.enabled					= false;
	}

	public void Launch(MonoBehaviour target_)
	{		
		_target	= target_;
		_available 			= false;
		_interpolationAmount= 0;
		_dest				= _target.transform.position + _targetOffset;
		_launchPos			= this.transform.position;
		
		_trail.enabled = true;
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
				// Launch and destination are both fixed, so the step stays constant. For example,
				// a velocity of 4 over 8 units adds 0.5 per second and arrives after 2 seconds.
				float distanceToDest = Vector3.Distance(_launchPos, _dest);
				
				_interpolationAmount += Time.deltaTime * _velocity / distanceToDest;
				
				//last step
				if(_interpolationAmount >= 1)
				{
	                // Shadows take direct-light damage; every other target is handled as a
	                // companion and loses life.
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
				}

				// The spin doesn't depend on flight progress; RotationVelocity is scaled by 100
				// into degrees per second.
				transform.Rotate(Vector3.up, -Time.deltaTime * _rotationVelocity * 100.0F);
			}
		}
	}
	
	private void Stop()
	{
		transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
		_trail.enabled = false;
		_available = true;		
		_interpolationAmount = 0;				// Reset interpolation
	}
}
