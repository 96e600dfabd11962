/*
 * An enemy spit projectile that arcs through a point in front of and above the shooter, then lands
 * on a companion. Launch is ignored while a shot is in flight. iTween moves the object along the
 * two-point path and then calls OnTargetTouched, which applies damage, parks the object at
 * OUT_OF_SPACE_POS and makes it available again. While idle with its creator gone, it destroys
 * itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_LarvaShadow")]
public class RALSAVO_LarvaShadow : MonoBehaviour 
{
	[SerializeField]	private	float 					_spitFrontDistance	= 6.0F;
	[SerializeField]	private	float 					_sideOffset			= 2.0F;
	[SerializeField]	private	float 					_maxTrajectoryHeight= 4.0F;
	
	private	bool					_available = true;
	

	private RALSAVO_BasicCompanion					_target;
	private	float					_velocityCoeff;
	private	int						_damage;
	private	GameObject				_creator;

	private	TrailRenderer			_trail;

	
	public	float 		VelocityCoeff {get{return _velocityCoeff;} set{_velocityCoeff = value;}}
	public	int			Damage{get{return _damage;} set{_damage = value;}}
	public	GameObject	Creator{get{return _creator;} set{_creator = value;}}


	private	Vector3[]			path = new Vector3[2];

	
	
	void Awake() 
	{
		_trail = GetComponentInChildren<TrailRenderer>();
		_trail.enabled  = false;
	}

	public void Launch(RALSAVO_BasicCompanion target_, Vector3 targetPos_, float targetHeight_)
	{		
		if(!_available)
		{
			return;
		}

		_available = false;
	
		_trail.enabled = true;
		
		
		_target = target_;
		
		Vector3 CreatorToTargetVector = targetPos_ - _creator.transform.position;
		Vector3 offsetVector = transform.right * _sideOffset;
		
		// The sign of the cross product's y tells which side of the forward axis the target lies
		// on. The sideways offset is flipped so that the arc bows toward the target's side.
		if(Vector3.Cross(transform.forward, CreatorToTargetVector).y < 0.0F)
		{
			offsetVector = -offsetVector;
		}
		
		path[0] = transform.position + transform.forward * _spitFrontDistance + Vector3.up * _maxTrajectoryHeight + offsetVector;
		// The end point is at the target's mid-height.
		path[1] = targetPos_ + Vector3.up * targetHeight_ * 0.5F;
			
		// OnTargetTouched is called by name through iTween's oncomplete, so renaming it breaks the
		// callback.
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path, 
			"orienttopath", true,
			"speed", _velocityCoeff, 
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnTargetTouched"));

	}
		
	private void OnTargetTouched()
	{
		// Si le creator a ete detruit, on detruit le tir
		if(!_creator)
		{
			Destroy(gameObject);
			return;
		}
	
		transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
		// Damage is applied only if the target still exists; the shot is recycled either way.
		if(_target)
		{
			_target.Life -= _damage;
		}
		_trail.enabled = false;
		_available = true;
	}			

	private void	Update()
	{
		// Si le creator a ete detruit, on detruit le tir
		if(_available)
		{
			if(!_creator)
			{
				Destroy(gameObject);
			}
		}
	}
	
}
