/*
 * Fires pooled larvae at the nearest companion, and fires more often and moves slower as it loses
 * life. Start fills a pool of three larvae. Update calls LaunchLarva when the reload allows and
 * the shadow is active, unfrozen and out of fog. LaunchLarva picks the target and starts the shoot
 * animation and the reload timer. ShootAnimationEvent then places the current larva at
 * _dummyShoot, launches it at that target and advances through the pool. Light damage recomputes
 * the reload time and a speed factor, which VelocityUpdate applies.
 */
using UnityEngine;
using System.Collections;

/*
 * Class	: 	RALSAVO_FuryShadow
 * Role		:	Enemy class for the Fury type. Fury type shadow is a launcher shadow. It uses the Larva class to perform masive attack agains companions
 */
[AddComponentMenu("Scripts/Shadows/RALSAVO_FuryShadow")]
public class RALSAVO_FuryShadow : RALSAVO_BasicShadow
{
	#region Attributes
	#region const
	private const int POOL_SIZE = 3;
	#endregion
	
	/*
	 * Personnal Variables
	 */
	[SerializeField]
	private RALSAVO_LarvaShadow _LarvaPrefab;
	[SerializeField]
	private int[] _larvaDamage = new int[3];
	[SerializeField]
	private float _larvaVelocity = 10;
	[SerializeField]
	private float _reloadtime;
	[SerializeField]
	private float _detectionRadius;
	[SerializeField]
	private LayerMask _companionLayer;
	/// <summary>
	/// Fraction of the reload time added at zero life; a negative value shortens reloads.
	/// </summary>
	[SerializeField]
	private float _maxShootIncreasingRate = -0.5f;
	/// <summary>
	/// Speed factor at zero life; speed scales linearly up to full at full life.
	/// </summary>
	[SerializeField]
	private float _maxLowLifeVelocityCoeff = 0.4f;
	[SerializeField]
	private Transform _dummyShoot;
	[SerializeField]
	private AudioClip _shootAudioClip;
	
	private RALSAVO_LarvaShadow[] _larvasPool;
	private int _larvaIndex;
	private RALSAVO_BasicCompanion _currentTarget;
	private bool _attackAvailable = true;
	private float _initialReloadTime;
	private float _velocityLowLifeCoeff = 1;
	
	#endregion
	
	#region Properties
	#endregion

	#region Unity
	#region SubClasses

	#endregion
	
	#region Accessors
	/*
	 * Personnal Accessors
	 */
	#endregion
	#endregion
		
	#region Unity
	#region Functions
	#region Loops
	#endregion
	#region Startup
	protected override void Awake(){
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
		
		_larvasPool = new RALSAVO_LarvaShadow[POOL_SIZE];
		_initialReloadTime = _reloadtime;
	}
	
	protected override void Start(){	
		base.Start();
		
		for (int i=0; i < POOL_SIZE; i ++){
			// Larvae are created once, parked at the out-of-space position and reused; their
			// damage is fixed from the level at Start.
			_larvasPool[i] = (RALSAVO_LarvaShadow) Instantiate(_LarvaPrefab, RALSAVO_GlobalEnums.OUT_OF_SPACE_POS, Quaternion.identity);
			_larvasPool[i].Damage = _larvaDamage[Level - 1];
			_larvasPool[i].VelocityCoeff = _larvaVelocity;
			_larvasPool[i].Creator = gameObject;
		}
	}
	#endregion
	#region Quit
	
	#endregion
	
	#region Behaviour		

	public override void Update(){
		
		base.Update();

		if (_active && !_still && _attackAvailable && !InTheFog) {
			LaunchLarva();
		}
	}
		
	IEnumerator AttackTimerCoroutine() {
		_attackAvailable = false;
		
		// _reloadtime is read when the timer starts, so a change from damage takes effect at the
		// next reload.
		yield return new WaitForSeconds(_reloadtime);
		
		_attackAvailable = true;
	}
		
	void nextLarva(){
		_larvaIndex ++;
		if (_larvaIndex >= _larvasPool.Length){
			_larvaIndex = 0;
		}
	}
		
	public void LaunchLarva(){
		_currentTarget = null;
		
		Collider[] detectedColliders = Physics.OverlapSphere(transform.position, _detectionRadius, _companionLayer.value);
		if (detectedColliders.Length > 0)
		{
			// Squared distances are compared against 10000, so only companions closer than 100
			// units can be picked.
			float minDistance = 10000, sqrDistance = 0;
			foreach (Collider coll in detectedColliders)
			{
				// Each companion-layer collider must have a parent carrying RALSAVO_BasicCompanion.
				RALSAVO_BasicCompanion companion = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
				// Inactive or dead companions are never targeted.
				if (companion.Active && companion.Life > 0)
				{
					sqrDistance = Vector3.SqrMagnitude(companion.transform.position - transform.position);
					if (sqrDistance < minDistance)
					{
						_currentTarget = companion;
						minDistance = sqrDistance;
					}
				}
			}
		}
				
		// With no target, nothing plays and no reload starts, so Update tries again next frame.
		if (_currentTarget) {
			
			SendMessage("SetAnimation", "shoot_shadow", SendMessageOptions.DontRequireReceiver);
			SendMessage("SetQueueAnimation", "walk", SendMessageOptions.DontRequireReceiver);
			
			StartCoroutine(AttackTimerCoroutine());
		}
	}

	public void ShootAnimationEvent() {
		if (_larvasPool[_larvaIndex])
		{
			_larvasPool[_larvaIndex].transform.position = _dummyShoot.position;
			_larvasPool[_larvaIndex].transform.rotation = _dummyShoot.rotation;
			
			// Uses the target chosen by the last LaunchLarva, so it must run after that call.
			_larvasPool[_larvaIndex].Launch(_currentTarget, _currentTarget.transform.position, _currentTarget.Height);
			CYREVIO_Mgr.Sound.Play(_shootAudioClip, audio);

			nextLarva();
		}
	}
	
	public override void AddContinuousLightDamage(int damage_) {
		base.AddContinuousLightDamage(damage_);
		
		UpdateFuryIntensity();
	}
	
	public override void AddDirectLightDamage(int damage_) {
		base.AddDirectLightDamage(damage_);

		UpdateFuryIntensity();
	}
	
	void UpdateFuryIntensity() {
		
		float lifePercent = (float)Life / (float)_initialLife;
		// With a 2 s base reload, a rate of -0.5 and half life, the reload is 2 × (1 + 0.5 × -0.5)
		// = 1.5 s; at zero life it is 1 s. The clamp keeps it from going negative when the rate is
		// below -1.
		_reloadtime = _initialReloadTime * (1f + (1f-lifePercent) * _maxShootIncreasingRate);
		_reloadtime = Mathf.Max(0, _reloadtime);
		
		// With a factor of 0.4 at half life, speed is 0.4 + 0.6 × 0.5 = 0.7 of normal.
		_velocityLowLifeCoeff = _maxLowLifeVelocityCoeff + (1f-_maxLowLifeVelocityCoeff) * lifePercent;
	}
	
	public override void VelocityUpdate() {
		base.VelocityUpdate();

		// Applied after the base recomputes MaxSpeed, so the slowdown holds on every update.
		MaxSpeed *= _velocityLowLifeCoeff;
	}

	#endregion
	#endregion
	#endregion
}
